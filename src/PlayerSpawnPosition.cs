/*
 * After each scene load, finds the player, makes the camera follow it and moves it to the scene's
 * spawn point for the scene named in PreviousScene, or to the default spawn point if none matches.
 * It then fades the screen in and runs the scene's setup scenario before its start scenario.
 */
using UnityEngine;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;

namespace LostInBardo
{
    public class PlayerSpawnPosition : MonoBehaviour
    {
        public string PreviousScene;

        private void OnLevelWasLoaded(int level)
        {
            var player = FindObjectOfType<PlayerController>();
            if (player)
            {
                ProCamera2D.Instance.AddCameraTarget(player.transform);
            }
            else
            {
                // Without a player, the error is logged but the scene settings below still fade
                // the screen and run the scenarios.
                Debug.LogError("PlayerController not found!");
            }

            var scene = FindObjectOfType<SceneSettings>();
            if (scene != null)
            {
                // FirstOrDefault yields null when no spawn point lists PreviousScene, which
                // selects DefaultSpawnPoint instead.
                var spawnInfo = scene.SpawnPoints.FirstOrDefault(point => point.FromScene == PreviousScene);
                if (player)
                {
                    player.transform.position = spawnInfo != null ? spawnInfo.SpawnPosition.position : scene.DefaultSpawnPoint.position;
                }

                // The screen comes out of the fade over the scene's fade-out time; below 0 it stays.
                if (scene.FadeOutTime >= 0)
                {
                    InterfaceManager.Instance.Fade.Fade(FadeInOut.FadeDirection.In, scene.FadeOutTime);
                }

                if (scene.SetupScenario != null)
                {
                    scene.SetupScenario.Execute(null, true);
                }

                if (scene.StartScenario != null)
                {
                    scene.StartScenario.Execute(null, false);
                }
            }
        }
    }
}
