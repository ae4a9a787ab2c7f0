/*
 * Sends player feedback from a UI form to a web endpoint, together with a summary of the system.
 * SendEmail starts the request only when there is text. The coroutine disables the button, hides
 * the editor, posts the form and then shows the confirmation. OnEnable returns the panel to its
 * editing state each time it opens.
 */
using System;

namespace LostInBardo
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Text;

    public class FeedbackSender : MonoBehaviour
    {
        [SerializeField]
        private Image _back;

        [SerializeField]
        private InputField _input;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private GameObject _editor;

        [SerializeField]
        private GameObject _confirmation;

        /// <summary>
        /// Target of the form POST; a value serialized on the component overrides this default.
        /// </summary>
        [SerializeField]
        private string _url = "http://203.0.113.10:3000/newfeedback";

        public void SendEmail()
        {
            if (_input == null || string.IsNullOrEmpty(_input.text))
            {
                return;
            }

            StartCoroutine(Request());
        }

        public void Close()
        {
            InterfaceManager.Instance.ToggleFeedback(false);
        }

        private void OnEnable()
        {
            _editor.SetActive(true);
            _confirmation.SetActive(false);
            _input.text = string.Empty;
            _button.enabled = true;
        }

        private IEnumerator Request()
        {
            // The button is disabled at once so the same text cannot be sent again while the
            // request runs.
            _button.enabled = false;
            _editor.SetActive(false);

            WWWForm form = new WWWForm();

            StringBuilder sb = new StringBuilder();

            // The summary looks like "[Build:1.2.3 date OS:... SysLng:... GameLng:...
            // Resolution:1920x1080fsc Quality:...]". Each part after Build starts with a space, so
            // without build info the summary begins "[ OS:".
            sb.Append("[");

            VersionInfo buildInfo = VersionInfo.Load();
            // Without build info the build stays empty and is left out of the summary.
            StringBuilder build = buildInfo == null ? new StringBuilder() : new StringBuilder()
                .Append(buildInfo.Major)
                .Append('.')
                .Append(buildInfo.Minor)
                .Append('.')
                .Append(buildInfo.Build)
                .Append(' ')
                .Append(buildInfo.Date);
            if (buildInfo != null)
            {
                sb.Append("Build:")
                    .Append(build);
            }

            var osVersion = System.Environment.OSVersion;
            if (osVersion != null)
            {
                sb.Append(" OS:")
                    .Append(osVersion);
            }

            sb.Append(" SysLng:")
                .Append(Application.systemLanguage);

            sb.Append(" GameLng:")
                .Append(Localisation.CurrentLocale);

            sb.Append(" Resolution:")
                .Append(Screen.width)
                .Append('x')
                .Append(Screen.height)
                .Append(Screen.fullScreen ? "fsc" : "wnd");

            var qualitySettingsNames = QualitySettings.names;
            // The quality name is added only when the current level indexes into
            // QualitySettings.names. Otherwise neither the summary nor the quality field gets it.
            if (qualitySettingsNames != null && QualitySettings.GetQualityLevel() < qualitySettingsNames.Length)
            {
                var qualitySettingsLevel = qualitySettingsNames[QualitySettings.GetQualityLevel()];

                sb.Append(" Quality:")
                    .Append(qualitySettingsLevel);
                form.AddField("quality", qualitySettingsLevel);
            }

            sb.Append("]");

            // Besides the summary, each value is also sent as its own field; build is empty when
            // no version info was loaded.
            form.AddField("feedback", _input.text);
            form.AddField("system", sb.ToString());
            form.AddField("gamelng", Localisation.CurrentLocale.ToString());
            form.AddField("syslng", Application.systemLanguage.ToString());
            form.AddField("screenwidth", Screen.width);
            form.AddField("screenheight", Screen.height);
            form.AddField("fullScreen", Screen.fullScreen.ToString());
            form.AddField("os", System.Environment.OSVersion.ToString());
            form.AddField("build", build.ToString());

            // The using block disposes the request once it completes. The confirmation appears
            // afterwards, and the response is not inspected.
            using (WWW www = new WWW(_url, form))
            {
                yield return www;
            }

            _confirmation.SetActive(true);
        }
    }
}
