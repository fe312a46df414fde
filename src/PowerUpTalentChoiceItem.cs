/*
 * Shows one talent option (name, description and icon) with its talentId, and lets callers switch
 * its input on or off. The collider and tk2dUIItem are looked up lazily on first use, so IsEnabled
 * works whenever it is first set.
 */
using DG.Tweening;
using UnityEngine;

public class PowerUpTalentChoiceItem : MonoBehaviour {
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dSprite iconSprite;
    
    public int talentId;

    tk2dUIItem _uiItem;
    public tk2dUIItem UiItem {
        get {
            if (_uiItem == null) {
                _uiItem = GetComponent<tk2dUIItem>();
            }
            return _uiItem;
        }
    }

    Collider _collider;

    Collider thisCollider {
        get {
            if (_collider == null) {
                _collider = GetComponent<Collider>();
            }
            return _collider;
        }
    }

    bool _isEnabled = true;

    /// <summary>
    /// Setting this turns both the collider and the tk2dUIItem on or off together, so a disabled
    /// choice stops taking clicks.
    /// </summary>
    public bool IsEnabled {
        get => _isEnabled;
        set {
            _isEnabled = value;
            thisCollider.enabled = value;
            UiItem.enabled = value;
        }
    }

    public void UpdateNameText(string name) {
        nameText.SetText(name);
    }

    public void UpdateDescriptionText(string description) {
        descriptionText.SetText(description);
    }

    public void UpdateIconSprite(tk2dSpriteData sprite) {
        iconSprite.SetSprite(sprite);
    }
}
