/*
 * Drives the main menu panel, which hides itself in Awake and is set up again each time it is
 * enabled. On enable it sets whether Save and Load can be pressed and shows the version view. The
 * button handlers pass child views to SwitchToView, which keeps at most one of them active at a
 * time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LostInBardo {
	public class MainMenuView : MonoBehaviour {
		[SerializeField] SaveLoadView SaveView;
		[SerializeField] SaveLoadView LoadView;
		[SerializeField] SettingsView _settingsView;
		[SerializeField] VersionView _versionView;
		[SerializeField] GameObject _credits;
		[SerializeField] Text _langButtonText;
		[SerializeField] Button _saveGameButton;
		[SerializeField] Button _loadBGameutton;
		GameObject _currentView;

		// Use this for initialization
		void Awake ()
		{
			gameObject.SetActive (false);
		}

		void OnEnable ()
		{
			// Saving is blocked in any scene whose name contains "MainScene" and while an event is
			// running. Loading is blocked only while an event is running.
			_saveGameButton.interactable = !SceneManager.GetActiveScene().name.Contains("MainScene") && ! InterfaceManager.Instance.EventInProgress;
			_loadBGameutton.interactable = !InterfaceManager.Instance.EventInProgress;
			SwitchToView (_versionView.gameObject);
		}

		public void OnNewGame() {
			// Time is set back to normal speed before the new game begins.
			Time.timeScale = 1;
			GameManager.NewGame ();
		}

		public void OnSave () {
			SwitchToView (SaveView.gameObject);
			SaveView.Show (SaveLoadView.Mode.Save);
		}
		
		public void OnLoad () {
			SwitchToView (LoadView.gameObject);
			LoadView.Show (SaveLoadView.Mode.Load);
		}

		public void OnCredits()
		{
			SwitchToView(_credits);
		}

		public void OnFacebook(){
			// Each link is read from localisation, so the target can differ by language.
			Application.OpenURL (Localisation.GetString ("FacebookUrl"));
		}

		public void OnSteam(){
			Application.OpenURL (Localisation.GetString ("SteamUrl"));
		}

		public void OnWeb(){
			Application.OpenURL (Localisation.GetString ("WebUrl"));
		}

		public void OnSubscribe(){
			Application.OpenURL (Localisation.GetString ("SubscribeUrl"));
		}

		public void OnExit ()
		{
			Application.Quit ();
		}

		public void OnSettings ()
		{
			SwitchToView (_settingsView.gameObject);
		}

		public void OnLanguage ()
		{
			// Toggles between two locales, so any locale other than En switches to En.
			var l = Localisation.CurrentLocale == Locale.En ? Locale.Ru : Locale.En;
			Localisation.InitWithLocale (l);
			_langButtonText.text = Localisation.CurrentLocale == Locale.En ? "(English)" : "(Russian)";
			// FindObjectsOfTypeAll also returns inactive objects, so hidden texts are relocalised
			// too.
			foreach (LocalisableText text in Resources.FindObjectsOfTypeAll<LocalisableText>()) {
				text.Localise ();
			}
		}

		void SwitchToView (GameObject view)
		{
			// Asking for the view that is already current leaves it active, and passing null hides
			// the current view and shows none.
			if (_currentView != null && _currentView != view)
				_currentView.SetActive (false);
			_currentView = view; 
			if (_currentView)
				_currentView.SetActive (true);
		}
	}
}
