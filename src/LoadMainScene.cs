using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LoadMainScene : MonoBehaviour
{
    /// <summary>
    /// Destroys the singletons and stops all tweens before the Single-mode load, so nothing from
    /// the previous run carries into the reloaded scenes.
    /// </summary>
    void Start()
    {
        // clear existing singleton instance
        PlayerSystem.DestroyInstance();
        MonsterSystem.DestroyInstance();
        PlayerCreatureSystem.DestroyInstance();
        AutoCreatureSystem.DestroyInstance();
        SpecialCreatureSystem.DestroyInstance();
        TimeManager.Instance.DestroyInstance();
        ShopManager.Instance.DestroyInstance();
        SaveGameSystem.DestroyInstance();
        CloudSaveManager.Instance.DestroyInstance();
        DOTween.KillAll();

        // load loading scene
        SceneManager.LoadScene("Loading", LoadSceneMode.Single);
    }
}
