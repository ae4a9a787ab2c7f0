/*
 * Singleton that switches scenes. It rejects a switch while another is running, reports analytics
 * for the scene being left, stops the player, registers itself as an event in progress, then
 * either fades out or loads at once in a coroutine. Around the load it saves the game when no save
 * name is given or the switch is forced, restores saved data for the new scene, and then either
 * saves again or adopts the named save as the autosave. The interface block is released before the
 * callback runs, and the re-entry flag only after it.
 */
namespace LostInBardo
{
    using System;
    using System.Collections;
    using System.Linq;

    using JetBrains.Annotations;

    using UnityEngine;
    using UnityEngine.SceneManagement;

    using Object = UnityEngine.Object;

    public class SceneSwitcher : MonoBehaviour
    {
        private bool _levelSwitched;

        public static SceneSwitcher Instance { get; private set; }

        public void SwitchLevel(string name, string saveName = null, bool fadeOut = true, Action callback = null, bool sceneForced = false)
        {
            if (_levelSwitched)
            {
                Debug.LogWarning("Level already switching...");
                return;
            }

            SendCurrentLocationAnalyticsEvent();

            _levelSwitched = true;
            PlayerController.Instance.Stop();

            InterfaceManager.Instance.AddEventInProgress(this);
            TextBubbleManager.Instance.HideAll();

            if (fadeOut)
            {
                InterfaceManager.Instance.Fade.Fade(FadeInOut.FadeDirection.Out, FadeInOut.Options.None, () => StartCoroutine(LoadSceneAsync(name, saveName, callback, sceneForced)));
            }
            else
            {
                StartCoroutine(LoadSceneAsync(name, saveName, callback, sceneForced));
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            // Instance is set only in Start, so it stays null until this object's Start has run.
            Instance = this;
        }

        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            SendCurrentLocationAnalyticsEvent();
        }

        private IEnumerator LoadSceneAsync(string sceneName, string saveName, Action callback, bool sceneForced)
        {
            // Example: with saveName null, saveCurrent is true, so the game is saved before and
            // after the load; with saveName "slot" and sceneForced false, nothing is saved and the
            // autosave becomes a copy of the save named "slot", if one exists.
            bool saveCurrent = string.IsNullOrEmpty(saveName) || sceneForced;
            if (saveCurrent)
            {
                SaveSystem.Instance.Save();
            }

            yield return SceneManager.LoadSceneAsync(sceneName);

            SaveSystem.Instance.LoadCurrentScene(saveName);

            AnalyticsHelper.Instance.ActivateLocationTimer(sceneName);

            if (saveCurrent)
            {
                SaveSystem.Instance.Save(true);
            }
            else
            {
                var autoSave = SaveSystem.Instance.GetSavesList().FirstOrDefault(s => s.Name == saveName);
                if (autoSave != null)
                {
                    SaveSystem.Instance.Autosave = new SaveFile(autoSave);
                }
            }

            InterfaceManager.Instance.RemoveEventInProgress(this);

            if (callback != null)
            {
                callback();
            }

            _levelSwitched = false;
        }

        private void SendCurrentLocationAnalyticsEvent()
        {
            var sceneName = SceneManager.GetActiveScene().name;
            AnalyticsSender.Instance.SendLocationEvent(sceneName, AnalyticsHelper.Instance.GetLocationTimerValue(sceneName));
        }
    }
}
