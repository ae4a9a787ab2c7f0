/*
 * A door that moves the player to another scene. It can be triggered by pressing W while the
 * player stands in its trigger, or by clicking when the player is nearby, or by a second click
 * within _doubleClickTime. Teleport optionally fades out first, then runs all additional scenarios
 * and waits until each has called back. Next comes the enter scenario, which is skipped once a
 * PlayOnce run has finished, and that state is saved. Last, it records the current scene on
 * PlayerSpawnPosition and asks SceneSwitcher to load _levelName.
 */
using System.Collections;
using System.Collections.Generic;
using LostInBardo.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo
{
    public class EnterTheDoor : Saveable
    {
        private const string EnterScenarioFinishedKey = "EnterScenarioFinished";
        
        [SerializeField]
        private string _levelName;

        [SerializeField]
        private bool _fadeInEarly;

        [SerializeField]
        private bool _noFadeAudio;

        [SerializeField]
        private float _doubleClickTime = 1f;

        [Header("Scenarios")]
        [SerializeField]
        private ScenarioData _enterScenarioData;

        [SerializeField]
        private ScenarioData[] _additionalScenarios = new ScenarioData[0];
        
        private bool _enterScenarioFinished;

        private bool[] _additionalScenariosFinished;

        private PlayerSpawnPosition _playerSpawnPosition;

        private bool _playerNearby;

        private float _firstTimeClick;

        protected string LevelName
        {
            get { return _levelName;  }
        }

        public virtual void Teleport()
        {
            if (_fadeInEarly)
            {
                InterfaceManager.Instance.Fade.Fade(FadeInOut.FadeDirection.Out, (_noFadeAudio) ? FadeInOut.Options.NoAudio : FadeInOut.Options.Default);
            }

            StartCoroutine(TeleportCoroutine());
        }

        private IEnumerator TeleportCoroutine()
        {
            // Counts down as each scenario's completion callback fires; with an empty array the
            // loop below passes at once, otherwise it waits every frame until all have reported.
            var wait = _additionalScenarios.Length;
            
            foreach (var scenarioData in _additionalScenarios)
            {
                scenarioData.Execute(() =>
                {
                    wait--;
                });
            }

            while (wait > 0)
            {
                yield return null;
            }

            if (_enterScenarioFinished)
            {

                EnterScenarioFinish();
            }
            else
            {
                ScenarioExecuteHelper.ExecuteNullableScenario(_enterScenarioData, () =>
                {
                    // Only PlayOnce scenarios are marked finished, so other enter scenarios replay
                    // on every use.
                    if (_enterScenarioData != null && _enterScenarioData.PlayOnce)
                    {
                        _enterScenarioFinished = true;
                    }

                    EnterScenarioFinish();
                });
            }
        }

        private void EnterScenarioFinish()
        {
            _playerSpawnPosition.PreviousScene = SceneManager.GetActiveScene().name;
            // The last argument is the inverse of _fadeInEarly, so it is false exactly when
            // Teleport already started the fade-out.
            SceneSwitcher.Instance.SwitchLevel(_levelName, null, !_fadeInEarly);
        }

        private void Start()
        {
            _playerSpawnPosition = FindObjectOfType<PlayerSpawnPosition>();
        }
        
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.GetComponent<PlayerController>() == null)
                return;

            _playerNearby = true;
            // W works only while the player's collider stays inside the trigger.
            if (Input.GetKeyDown(KeyCode.W))
            {
                Teleport();
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            _playerNearby = false;
        }

        private void OnMouseDown()
        {
            if (InterfaceManager.Instance.IsBusy)
                return;
            
            // A click used to skip an event does not also count toward opening the door.
            if (InterfaceManager.Instance.DoTrySkipEvent())
                return;

            // Example with _doubleClickTime 1: a first click at t=10 only stores the time, and a
            // second at t=10.6 is 0.6 apart, so it teleports. Since _firstTimeClick starts at 0, a
            // click during the first second of play also teleports.
            if (_playerNearby || Time.time - _firstTimeClick <= _doubleClickTime)
            {
                Teleport();
            }
            else 
            {
                _firstTimeClick = Time.time;
            }
        }
        
        public override SaveValues OnSave()
        {
            var sv = new SaveValues(name)
            {
                Bools = new Dictionary<string, bool>
                {
                    {EnterScenarioFinishedKey, _enterScenarioFinished},
                }
            };

            return sv;
        }

        public override void OnLoad(SaveValues values)
        {
            // GetSafeValue yields false when Bools is null or lacks the key.
            _enterScenarioFinished = values.Bools.GetSafeValue(EnterScenarioFinishedKey);
        }
    }
}
