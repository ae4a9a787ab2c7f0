using System;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The ProCamera2D stand-in through the game's CameraTargetControl, ProCamera2DDefaultPosition and FadeInOut.
    /// </summary>
    public class CameraTests
    {
        /// <summary>
        /// Loads a scene with a camera (orthographic size 5) at the origin, a target at targetPos and
        /// whatever build adds; the camera is given the camera object.
        /// </summary>
        static ProCamera2D LoadCameraScene(Vector2 targetPos, float influence, Action<GameObject> build)
        {
            UnityHost.Reset();
            ProCamera2D proCamera = null;
            UnityHost.RegisterScene("Camera", () =>
            {
                var target = new GameObject("Target");
                target.transform.position = targetPos;
                var cameraObject = new GameObject("Camera");
                cameraObject.transform.position = new Vector3(0f, 0f, -10f);
                cameraObject.AddComponent<Camera>().orthographicSize = 5f;
                proCamera = cameraObject.AddComponent<ProCamera2D>();
                proCamera.AddCameraTarget(target.transform, influence, influence);
                build(cameraObject);
            });
            SceneManager.LoadScene(0);
            UnityHost.Frame();
            return proCamera;
        }

        static GameObject AddBox(string name, Vector2 center, Vector2 size, int layer)
        {
            var box = new GameObject(name);
            box.layer = layer;
            box.transform.position = center;
            box.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1f);
            return box;
        }

        static void AssertNear(Vector2 expected, Vector3 actual)
        {
            Assert.InRange(actual.x, expected.x - 1e-3f, expected.x + 1e-3f);
            Assert.InRange(actual.y, expected.y - 1e-3f, expected.y + 1e-3f);
        }

        [Fact]
        public void CameraTargetControlReplacesAndRestoresTheTargets()
        {
            var proCamera = LoadCameraScene(new Vector2(4f, 2f), 1f, cameraObject =>
            {
                new GameObject("Other").transform.position = new Vector3(8f, -2f, 0f);
            });
            var replace = ScenarioTests.Step<CameraTargetControl>("Camera", 0f, 0f);
            UnityHost.Set(replace, "_action", CameraTargetControl.Action.Replace);
            UnityHost.Set(replace, "_save", true);
            UnityHost.Set(replace, "_targets", new List<CameraTargetControl.Target>
            {
                new CameraTargetControl.Target { Actor = new WeakGameObject { Name = "Other" }, Influence = Vector2.one }
            });
            var restore = ScenarioTests.Step<CameraTargetControl>("Camera", 0f, 0f);
            UnityHost.Set(restore, "_action", CameraTargetControl.Action.Restore);

            ScenarioTests.Scenario(replace).Execute(null, false);
            UnityHost.Seconds(3f);
            AssertNear(new Vector2(8f, -2f), proCamera.transform.position);

            ScenarioTests.Scenario(restore).Execute(null, false);
            UnityHost.Seconds(3f);
            AssertNear(new Vector2(4f, 2f), proCamera.transform.position);
        }

        [Fact]
        public void DefaultPositionTakesTheNearestTriggerInfluence()
        {
            // The target has no influence, so the camera stays where the default position puts it.
            var proCamera = LoadCameraScene(new Vector2(9f, 3f), 0f, cameraObject =>
            {
                AddBox("Far trigger", new Vector2(-30f, -30f), new Vector2(6f, 4f), 0).AddComponent<ProCamera2DTriggerInfluence>();
                AddBox("Near trigger", new Vector2(10f, 2f), new Vector2(6f, 4f), 0).AddComponent<ProCamera2DTriggerInfluence>();
                cameraObject.AddComponent<ProCamera2DDefaultPosition>();
            });

            // Computed on Start, applied one frame later. Inside the trigger: its centre.
            UnityHost.Frames(2);
            AssertNear(new Vector2(10f, 2f), proCamera.transform.position);

            // Outside the nearest trigger: the target's x, the trigger's y.
            proCamera.CameraTargets[0].TargetTransform.position = new Vector3(4f, -3f, 0f);
            proCamera.gameObject.AddComponent<ProCamera2DDefaultPosition>();
            UnityHost.Frames(2);
            AssertNear(new Vector2(4f, 2f), proCamera.transform.position);
        }

        [Fact]
        public void DefaultPositionKeepsTheViewInsideTheBoundaries()
        {
            var proCamera = LoadCameraScene(new Vector2(-17f, 17f), 0f, cameraObject =>
            {
                AddBox("Left wall", new Vector2(-20f, 0f), new Vector2(2f, 60f), 8);
                AddBox("Ceiling", new Vector2(0f, 20f), new Vector2(80f, 2f), 8);
                // Not on the boundaries' layer: ignored.
                AddBox("Other wall", new Vector2(-12f, 0f), new Vector2(2f, 60f), 0);
                var boundaries = cameraObject.AddComponent<ProCamera2DGeometryBoundaries>();
                boundaries.BoundariesLayerMask = 1 << 8;
                cameraObject.AddComponent<ProCamera2DDefaultPosition>();
            });

            UnityHost.Frames(2);

            // The view (5 high each side of centre) is pushed right of the wall and below the ceiling.
            var halfWidth = 5f * proCamera.GameCamera.aspect;
            AssertNear(new Vector2(-19f + halfWidth + 0.001f, 19f - 5f - 0.001f), proCamera.transform.position);
        }

        static FadeInOut LoadFade(float alpha)
        {
            UnityHost.Reset();
            FadeInOut fade = null;
            UnityHost.RegisterScene("Fade", () =>
            {
                var go = new GameObject("Fade");
                go.AddComponent<Image>().color = new Color(0f, 0f, 0f, alpha);
                fade = go.AddComponent<FadeInOut>();
                UnityHost.Set(fade, "_fadeOutTime", 1f);
                UnityHost.Set(fade, "_audioFadeOutTime", 2f);
                new GameObject("Music").AddComponent<AudioSource>().volume = 0.5f;
            });
            SceneManager.LoadScene(0);
            UnityHost.Frame();
            return fade;
        }

        [Fact]
        public void FadeOutReachesFullAlphaAndCallsBack()
        {
            var fade = LoadFade(0f);
            var music = UnityEngine.Object.FindObjectOfType<AudioSource>();
            var called = 0;

            fade.Fade(FadeInOut.FadeDirection.Out, 0, () => called++);
            // The screen fades in the last of the 2 seconds the audio takes.
            UnityHost.Seconds(1.5f);
            Assert.InRange(fade.Alpha, 0.3f, 0.7f);
            Assert.InRange(music.volume, 0.05f, 0.2f);
            Assert.Equal(0, called);

            UnityHost.Seconds(1f);
            Assert.Equal(1f, fade.Alpha);
            Assert.True(music.mute);
            Assert.Equal(1, called);

            // The fade in brings the source back to the volume it had before the fade out.
            fade.Fade(FadeInOut.FadeDirection.In, 1f);
            UnityHost.Seconds(1.5f);
            Assert.False(music.mute);
            Assert.Equal(0.5f, music.volume);
        }

        [Fact]
        public void SkippedScreenFadeGivesTheEndValue()
        {
            // Alpha already 1: the screen part has no duration, so its start and end times are equal.
            var fade = LoadFade(1f);
            var called = false;

            fade.Fade(FadeInOut.FadeDirection.Out, FadeInOut.Options.NoFadeAudio, () => called = true);
            UnityHost.Frames(2);
            Assert.Equal(1f, fade.Alpha);
            Assert.True(called);

            fade.Fade(FadeInOut.FadeDirection.In, 0f, 0, null);
            UnityHost.Frames(2);
            Assert.Equal(0f, fade.Alpha);
        }
    }
}
