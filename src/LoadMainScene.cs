using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LoadMainScene : MonoBehaviour
{
    /// <summary>
    /// Destroys the singletons and stops all tweens before the Single-mode load, so nothing from
    /// the previous run carries into the reloaded scenes. The plain systems go only once the old
    /// scenes are unloaded (to the empty scene), so no object of theirs makes a system again on
    /// the old scene's pools.
    /// </summary>
    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);

        // clear existing singleton instance
        TimeManager.Instance.DestroyInstance();
        ShopManager.Instance.DestroyInstance();
        CloudSaveManager.Instance.DestroyInstance();
        SceneManager.LoadScene("Blank", LoadSceneMode.Single);
        yield return null;

        PlayerSystem.DestroyInstance();
        MonsterSystem.DestroyInstance();
        PlayerCreatureSystem.DestroyInstance();
        AutoCreatureSystem.DestroyInstance();
        SpecialCreatureSystem.DestroyInstance();
        SaveGameSystem.DestroyInstance();
        DOTween.KillAll();

        // load loading scene
        SceneManager.LoadScene("Loading", LoadSceneMode.Single);
        Destroy(gameObject);
    }
}
