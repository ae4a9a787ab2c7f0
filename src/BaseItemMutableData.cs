/*
 * Holds optional name and description override tags for an item and copies them to and from a
 * BaseSaveValues string table. OnSave writes only the tags that are set and returns true only when
 * it wrote at least one.
 */
using JetBrains.Annotations;

namespace LostInBardo
{
    public class BaseItemMutableData
    {
        private const string NameOverrideTagKey = "NameOverrideTag";
        public string NameOverrideTag;

        private const string DescriptionOverrideTagKey = "DescriptionOverrideTag";
        public string DescriptionOverrideTag;

        public bool OnSave(BaseSaveValues sv)
        {
            var hasChanges = false;

            if (NameOverrideTag != null)
            {
                sv.AddString(NameOverrideTagKey, NameOverrideTag);
                hasChanges = true;
            }
            
            if (DescriptionOverrideTag != null)
            {
                sv.AddString(DescriptionOverrideTagKey, DescriptionOverrideTag);
                hasChanges = true;
            }

            return hasChanges;
        }

        public void OnLoad(BaseSaveValues sv)
        {
            // A null table leaves the current overrides untouched.
            if (sv == null || sv.Strings == null)
            {
                return;
            }

            // Under the usual TryGetValue contract, a missing key sets the field to null and
            // clears any earlier override.
            sv.Strings.TryGetValue(NameOverrideTagKey, out NameOverrideTag);
            sv.Strings.TryGetValue(DescriptionOverrideTagKey, out DescriptionOverrideTag);
        }
    }
}
