/*
 * Keeps one action per interactive item in a dictionary and converts it to parallel lists and
 * back, because Unity serializes lists but not dictionaries. Owners call SaveReceiptActions before
 * serialization and LoadReceiptActions after it, passing the same tag both times.
 */
using System;
using System.Collections.Generic;

namespace LostInBardo
{
    /// <summary>
    /// Container that stores ItemInteractiveActions for interactive items
    /// </summary>
    [Serializable]
    public class ActionContainer : Dictionary<ItemInteractive, ItemInteractiveAction>
    {
        /// <summary>
        /// Backup is a struct, but its three fields are list references, so entries added through a
        /// copy land in the caller's lists. Index i across the three lists forms one entry.
        /// </summary>
        public struct Backup
        {
            public List<string> ReceiptNames;
            public List<ItemInteractive> Keys;
            public List<ItemInteractiveAction> Values;
        }

        private bool _foldout;

        /// <summary>
        /// When the item has no action, this returns the default value, which callers test against
        /// null.
        /// </summary>
        public ItemInteractiveAction GetAction(ItemInteractive item)
        {
            ItemInteractiveAction result;
            TryGetValue(item, out result);
            return result;
        }

        public void Draw()
        {
        }

        /// <summary>
        /// Appends without clearing, so the caller must clear the lists first. Every entry is
        /// tagged with receiptName.
        /// </summary>
        public static void SaveReceiptActions(string receiptName, ActionContainer actions, Backup backup)
        {
            foreach (var pair in actions)
            {
                backup.ReceiptNames.Add(receiptName);
                backup.Keys.Add(pair.Key);
                backup.Values.Add(pair.Value);
            }
        }

        /// <summary>
        /// Clears the dictionary, then re-adds only the entries tagged receiptName. If a key is
        /// stored twice under that tag, Dictionary.Add throws.
        /// </summary>
        public static void LoadReceiptActions(string receiptName, ActionContainer actions, Backup backup)
        {
            actions.Clear();
            for (int i = 0; i < backup.ReceiptNames.Count; ++i)
            {
                if (backup.ReceiptNames[i] == receiptName)
                {
                    actions.Add(backup.Keys[i], backup.Values[i]);
                }
            }
        }
    }
}
