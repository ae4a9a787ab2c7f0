using System;

namespace LostInBardo
{
    /// <summary>
    /// What happens when the item is combined with Target: a scenario to play, or else the lines
    /// of the item's BoxWithStrings box BoxIdToSay.
    /// </summary>
    [Serializable]
    public class CantCombineReactionData
    {
        public ItemInteractive Target;
        public ScenarioData ScenarioToPlay;
        public string BoxIdToSay;
    }
}
