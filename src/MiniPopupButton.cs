/*
 * Sprite button that owns the text for a mini popup and registers itself with a
 * MiniPopupController. Init runs once: it registers with the controller, optionally fills the
 * title and description from localization ids, and marks its popup as enabled.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MiniPopupButton : SpriteButton
{
    /// <summary>
    /// Keeps values that were saved under the field's previous serialized name.
    /// </summary>
    [FormerlySerializedAs("miniPopupTypes")]
    public MiniPopup.PopupTypes miniPopupType;
    public MiniPopupController miniPopupController;

    public bool IsMyPopupEnabled { get; set; }

    private bool isInit;
    public float offsetY = 150f;
    [HideInInspector]
    public string popupTitle;
    [HideInInspector]
    public string popupDesc;

    public bool useSelfLocalize;
    [Header ("Localization for popup")]
    public string sheet;
    public string titleId;
    public string descId;

    public bool isBingoActive = true;

    /// <summary>
    /// Sets the controller before Init so that registration uses it. If Init has already run, the
    /// new controller is stored but not registered.
    /// </summary>
    public void Init(MiniPopupController controller)
    {
        miniPopupController = controller;
        Init();
    }

    public void Init()
    {
        // The flag makes Init run only once, so repeated calls do not register the button twice or
        // re-localize it.
        if (!isInit)
        {
            if (miniPopupController != null)
            {
                miniPopupController.RegisterPopupButton(this);
            }
            // Without self-localization, popupTitle and popupDesc keep whatever other code
            // assigned to them.
            if (useSelfLocalize)
            {
                LocalizeText();
            }
            IsMyPopupEnabled = true;
            isInit = true;
        }
    }

    void LocalizeText()
    {
        popupTitle = Language.Get(titleId, sheet);
        popupDesc = Language.Get(descId, sheet);
    }

    #region Monobehaviour Callbacks
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion
}
