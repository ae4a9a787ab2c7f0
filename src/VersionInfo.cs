using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// The build's version, kept in the "Version" resource. Saves from another Major or Minor
    /// version are not loaded.
    /// </summary>
    public class VersionInfo : ScriptableObject
    {
        public int Major;
        public int Minor;
        public int Build;
        public string Date;

        public static VersionInfo Load()
        {
            return Resources.Load<VersionInfo>("Version");
        }
    }
}
