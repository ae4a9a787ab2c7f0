/*
 * Starts a new game: it deletes the autosave, resets item state, loads the main scene with the
 * autosave slot, closes the main menu if it is open, and puts the player in idle. Quitting the
 * application flushes PlayerPrefs to disk.
 */
using UnityEngine;

namespace LostInBardo
{
    public class GameManager : MonoBehaviour
    {
        public static void NewGame()
        {
            SaveSystem.Instance.DeleteAutosave();
            StateItemVariables.Instance.Reset();

            SceneSwitcher.Instance.SwitchLevel("1_Act_MainScene", "autosave", true);
            if (InterfaceManager.Instance.MainMenu)
            {
                InterfaceManager.Instance.ToggleMainMenu();
            }

            PlayerController.Instance.PlayIdle();
        }

        void OnApplicationQuit()
        {
            PlayerPrefs.Save();
        }
    }
}
