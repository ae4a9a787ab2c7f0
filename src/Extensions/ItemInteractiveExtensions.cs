/*
 * Finds the first CantCombineReactions entry whose Target is the other item and reports what to
 * play. The result is either its scenario or the string keys from the item's BoxWithStrings for
 * that entry's box id.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LostInBardo.Extensions
{
    public static class ItemInteractiveExtensions
    {
        /// <summary>
        /// Returns true when a reaction is available; with no matching entry it returns false and
        /// both outputs stay null.
        /// </summary>
        public static bool CanReactWhenCantCombine(this ItemInteractive item, ItemInteractive itemToCombineWith, [CanBeNull] out ScenarioData scenario, [CanBeNull] out IEnumerable<string> whatToSay)
        {
            scenario = null;
            whatToSay = null;

            foreach (var cantCombineReactionData in item.CantCombineReactions)
            {
                // Every branch inside returns, so only the first matching entry is ever used.
                if (cantCombineReactionData.Target == itemToCombineWith)
                {
                    scenario = cantCombineReactionData.ScenarioToPlay;
                    
                    // When both a scenario and a box id are set, the scenario wins and whatToSay
                    // stays null.
                    if (scenario != null && !string.IsNullOrEmpty(cantCombineReactionData.BoxIdToSay))
                    {
                        Debug.LogWarning($"[ItemCombination] '{nameof(CantCombineReactionData)}' for items '{item.name}'(main) and '{itemToCombineWith.name}' has both scenario and strings! Strings will be ignored!", item);
                        return true;
                    }

                    if (scenario != null)
                    {
                        return true;
                    }

                    // A matching entry with neither a scenario nor a box id counts as no reaction.
                    if (string.IsNullOrEmpty(cantCombineReactionData.BoxIdToSay))
                    {
                        Debug.LogError($"[ItemCombination] No strings or scenarios defined for combination of items '{item.name}'(main) and '{itemToCombineWith.name}'!", item);
                        return false;
                    }

                    var bws = item.GetComponent<BoxWithStrings>();

                    // A box id without a BoxWithStrings component also fails, leaving whatToSay
                    // null.
                    if (bws == null)
                    {
                        Debug.LogError($"[ItemCombination] Item '{item.name}' has strings to say about combination with '{itemToCombineWith.name}' but has no '{nameof(BoxWithStrings)}' component!", item);
                        return false;
                    }

                    whatToSay = bws.GetAllKeys(cantCombineReactionData.BoxIdToSay);

                    return true;
                }
            }

            return false;
        }
    }
}
