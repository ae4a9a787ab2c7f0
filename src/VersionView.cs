using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    /// <summary>
    /// The main menu's default view: shows the build's version on its Text.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class VersionView : MonoBehaviour
    {
        private void Awake()
        {
            var version = VersionInfo.Load();
            GetComponent<Text>().text = "v" + version.Major + "." + version.Minor + "." + version.Build;
        }
    }
}
