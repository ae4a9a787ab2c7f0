// Issue 14: the Resources data (localisation, sounds library) read through the game's classes.
using System;
using System.IO;
using LostInBardo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test resets the game state with TestGame.Reset and builds only the components it needs,
    /// with private fields set through UnityHost.Set.
    /// </summary>
    public class ResourcesTests
    {
        private static MainMenuView MakeMenu()
        {
            // Kept inactive: OnLanguage and OnWeb need only the language button's text.
            var go = new GameObject("MainMenu");
            // Deactivated before AddComponent, so the menu's Awake does not run with its text
            // field unset.
            go.SetActive(false);
            var menu = go.AddComponent<MainMenuView>();
            UnityHost.Set(menu, "_langButtonText", new GameObject("Language").AddComponent<Text>());
            return menu;
        }

        private static LocalisableText MakeText(string key, bool active)
        {
            var go = new GameObject(key);
            // An inactive text is included so a language switch can be checked on texts that are
            // not shown.
            go.SetActive(active);
            var text = go.AddComponent<LocalisableText>();
            text.Key = key;
            return text;
        }

        private static SoundDispatcher MakeDispatcher()
        {
            var go = new GameObject("Sounds");
            // Inactive while the mixer and curve are set; activating the object at the end lets
            // Awake and Start run with both in place.
            go.SetActive(false);
            var dispatcher = go.AddComponent<SoundDispatcher>();
            UnityHost.Set(dispatcher, "_mixer", new AudioMixer());
            // Both keys have slope 80 on a line of slope 80, so the curve is linear: dB = -80 + 80
            // × volume. 0.25 gives -60 dB and 0.5 gives -40 dB, the levels the slider test
            // expects.
            UnityHost.Set(dispatcher, "_volumeDistribution", new AnimationCurve(new Keyframe(0, -80, 80, 80), new Keyframe(1, 0, 80, 80)));
            go.SetActive(true);
            // Start loads the library; the volumes come from PlayerPrefs a frame after Awake.
            UnityHost.Frames(2);
            return dispatcher;
        }

        [Fact]
        public void LanguageSwitchesEveryTextAndIsRemembered()
        {
            // Reset returns the PlayerPrefs path, which is used later to simulate a restart.
            var prefs = TestGame.Reset();
            Localisation.InitWithLocale(Locale.En);
            var shown = MakeText("Menu_NewGame", true);
            // The hidden text is localised too, and it switches language along with the shown one.
            var hidden = MakeText("Menu_Exit", false);
            shown.Localise();
            hidden.Localise();
            var menu = MakeMenu();
            Assert.Equal("New game", shown.GetComponent<Text>().text);
            Assert.Equal("Exit", hidden.GetComponent<Text>().text);

            // OnLanguage toggles between the two locales: En to Ru here, and back to En below.
            menu.OnLanguage();

            Assert.Equal(Locale.Ru, Localisation.CurrentLocale);
            Assert.Equal("Новая игра", shown.GetComponent<Text>().text);
            Assert.Equal("Выход", hidden.GetComponent<Text>().text);
            Assert.Equal("(Russian)", UnityHost.Get<Text>(menu, "_langButtonText").text);
            Assert.Equal("Пшеница", Localisation.GetString("Wheat"));

            // A restart reads the choice back from the PlayerPrefs file.
            UnityHost.PlayerPrefsPath = prefs;
            Localisation.Init();
            // Init with no locale argument reads the saved choice, so Ru survives the restart.
            Assert.Equal(Locale.Ru, Localisation.CurrentLocale);

            menu.OnLanguage();

            Assert.Equal(Locale.En, Localisation.CurrentLocale);
            Assert.Equal("New game", shown.GetComponent<Text>().text);
            Assert.Equal("Exit", hidden.GetComponent<Text>().text);
            Assert.Equal("(English)", UnityHost.Get<Text>(menu, "_langButtonText").text);
            // The choice is stored under the locale key as the enum name.
            Assert.Equal("En", PlayerPrefs.GetString("locale"));
        }

        [Fact]
        public void WebOpensTheLocalisedAddress()
        {
            TestGame.Reset();
            Localisation.InitWithLocale(Locale.En);
            var menu = MakeMenu();
            var output = new StringWriter();
            var console = Console.Out;
            // The opened address is read from console output, so Console.Out is redirected;
            // finally restores it even if a call throws.
            Console.SetOut(output);
            try
            {
                menu.OnWeb();
                menu.OnLanguage();
                menu.OnWeb();
                menu.OnLanguage();
            }
            finally
            {
                Console.SetOut(console);
            }
            var opened = output.ToString();
            Assert.Contains("https://example.com/en/" + Environment.NewLine, opened);
            Assert.Contains("https://example.com/ru/" + Environment.NewLine, opened);
            // Opened first in English, then in Russian after the switch.
            Assert.True(opened.IndexOf("/en/") < opened.IndexOf("/ru/"));
        }

        [Fact]
        public void SoundDispatcherPlaysALibrarySoundAtItsVolumeTimesTheSoundsVolume()
        {
            TestGame.Reset();
            var dispatcher = MakeDispatcher();
            // With no saved value, the sounds volume starts at 1.
            Assert.Equal(1f, dispatcher.SoundsVolume);
            dispatcher.SoundsVolume = 0.5f;

            dispatcher.PlaySound("Inventory_NewItem");

            var source = dispatcher.GetComponent<AudioSource>();
            Assert.NotNull(source);
            Assert.True(source.isPlaying);
            // The clip is found in the library, and its name is lower case.
            Assert.Equal("inventory_newitem", source.clip.name);
            // 0.8 is the sound's own library volume; times the sounds volume 0.5 it gives 0.4.
            Assert.Equal(0.8f * 0.5f, source.volume, 4);
            Assert.Equal(1f, source.pitch);
        }

        [Fact]
        public void SettingsSlidersChangeAndStoreTheVolumes()
        {
            TestGame.Reset();
            var dispatcher = MakeDispatcher();
            var mixer = UnityHost.Get<AudioMixer>(dispatcher, "_mixer");
            var go = new GameObject("Settings");
            go.SetActive(false);
            var settings = go.AddComponent<SettingsView>();
            var music = new GameObject("Music").AddComponent<Slider>();
            var sounds = new GameObject("Sounds").AddComponent<Slider>();
            UnityHost.Set(settings, "_musicVolume", music);
            UnityHost.Set(settings, "_soundVolume", sounds);
            UnityHost.Set(settings, "_fullscreenToggle", new GameObject("Fullscreen").AddComponent<Toggle>());
            go.SetActive(true);
            // With nothing saved, enabling the view fills the sliders with 0.75 for music and 1
            // for sounds.
            Assert.Equal(0.75f, music.value);
            Assert.Equal(1f, sounds.value);

            // Changing a slider's value sets the dispatcher's volume, stores it in PlayerPrefs and
            // sets the mixer level.
            music.value = 0.25f;
            sounds.value = 0.5f;

            float level;
            Assert.Equal(0.25f, dispatcher.MusicVolume);
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVol"));
            Assert.True(mixer.GetFloat("Music", out level));
            // 0.25 through the curve: -80 + 80 × 0.25 = -60 dB.
            Assert.Equal(-60f, level, 3);
            Assert.Equal(0.5f, dispatcher.SoundsVolume);
            Assert.True(mixer.GetFloat("SFX", out level));
            Assert.Equal(-40f, level, 3);
        }

        [Fact]
        public void NonStopMusicPlaysTheChaptersClipFromItsFirstSceneAndCrossfadesToTheNext()
        {
            TestGame.Reset();
            var library = Resources.Load<SoundsLibrary>("SoundsLibrary");
            NonStopMusic music = null;
            UnityHost.RegisterScene("MusicTest_Hall", () =>
            {
                var go = new GameObject("Music");
                // Kept across scene loads, which is how the same source goes on playing in the
                // kitchen scene.
                UnityEngine.Object.DontDestroyOnLoad(go);
                go.AddComponent<AudioSource>();
                music = go.AddComponent<NonStopMusic>();
                music.music = new[] { library.GetAudioClip("Kitchen_BookOpen"), library.GetAudioClip("PourLiquid") };
                music.volume1 = 0.5f;
                music.volume2 = 0.7f;
                music.fadeInTime = 0.1f;
                // Chapters are lists of scene names; the two unused ones are empty arrays.
                music.Chapter1 = new[] { "MusicTest_Hall" };
                music.Chapter2 = new[] { "MusicTest_Kitchen" };
                music.Chapter3 = new string[0];
                music.Chapter4 = new string[0];
            });
            UnityHost.RegisterScene("MusicTest_Kitchen", () => new GameObject("Stove"));
            // The game starts in a scene of the first chapter, which holds the music object.
            SceneManager.LoadScene("MusicTest_Hall");
            // After 2 s the 0.1 s fade-in is done, so the first chapter's clip plays at volume1.
            UnityHost.Seconds(2);
            var source = music.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Same(library.GetAudioClip("Kitchen_BookOpen"), source.clip);
            Assert.Equal(0.5f, source.volume, 2);

            SceneManager.LoadScene("MusicTest_Kitchen");
            UnityHost.Frame();
            Assert.Same(library.GetAudioClip("Kitchen_BookOpen"), source.clip);
            // One frame after the load, the old clip is still set and fading out.
            Assert.True(source.volume < 0.5f);

            // The old clip fades out before the chapter's clip starts and fades in.
            UnityHost.Seconds(20);
            Assert.Equal("MusicTest_Kitchen", SceneManager.GetActiveScene().name);
            Assert.True(source.isPlaying);
            Assert.Same(library.GetAudioClip("PourLiquid"), source.clip);
            // After the crossfade, the second chapter's clip plays at volume2.
            Assert.Equal(0.7f, source.volume, 2);
        }
    }
}
