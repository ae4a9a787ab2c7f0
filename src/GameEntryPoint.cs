/*
 * Boots the game by hiding the player and inventory, linking idle tracking to analytics, setting
 * up localisation and then loading the main scene asynchronously. The scene name comes from the
 * latest save when one exists, otherwise from _sceneName, and otherwise from a fixed default. Only
 * after the load finishes does it show the player and inventory again, restore the scene's saved
 * state and start timing the location.
 */
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    public class GameEntryPoint : MonoBehaviour
    {
        public const string SceneToLaunchKey = "com.backyard.sceneToLaunch";
        public const string DoNotLoadScene = "com.backyard.doNotLoadScene";

        [SerializeField]
        private string _sceneName;
        private GameObject _cachedInventory;

        private void Start()
        {
            PlayerController.Instance.SetActive(false);
            InventoryData.Instance.SetVisibility(false);
            // The handler is registered with the idle time from analytics settings, and each call
            // copies the detector's value into AnalyticsHelper.Idle.
            InactivityDetector.Instance.AddHandler(AnalyticsHelper.Instance.Settings.IdleTime,
                inact =>
            {
                AnalyticsHelper.Instance.Idle = inact;
            });

            Localisation.Init();

            StartCoroutine(LoadSceneAsync());
        }

        private System.Collections.IEnumerator LoadSceneAsync()
        {
            string sceneName = _sceneName;
            var save = SaveSystem.Instance.LatestSave;
            if (save != null)
            {
                sceneName = save.GetCommonString("MainScene", "MainSceneName");
            }           

            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = "1_Act_MainScene";
            }

            // Yielding the load operation pauses here until the new scene has loaded, so the steps
            // below act on that scene.
            yield return SceneManager.LoadSceneAsync(sceneName);

            PlayerController.Instance.SetActive(true);
            InventoryData.Instance.SetVisibility(true);
            InventoryData.Instance.ManipulateInventory(InventoryAction.Show, false);

            SaveSystem.Instance.LoadCurrentScene(null);
            AnalyticsHelper.Instance.ActivateLocationTimer(sceneName);
        }
    }
}
