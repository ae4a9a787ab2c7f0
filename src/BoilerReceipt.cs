/*
 * Describes one boiler result as an asset: a match test, soup colour, type, examine and
 * description strings, a queue of character phrases, and the actions that soup containers get. Its
 * action dictionary is flattened into serialized lists tagged with Name around serialization, the
 * same way Boiler handles its own actions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Receipt which contains certain combinations of items in boiler.
    /// </summary>
    public class BoilerReceipt : ScriptableObject, ISerializationCallbackReceiver
    {
        public bool FoldoutState { get; set; }

        [SerializeField] 
        public string Name;

        [SerializeField]
        public ActionContainer _actions = new ActionContainer();
        [SerializeField]
        public Color SoupColor;
        [SerializeField]
        public ReceiptTypes Type;

        [SerializeField]
        public string ExamineString;
        [SerializeField]
        public string DescriptionString;

        [SerializeField]
        public List<string> CharacterPhrasesId = new List<string>();
        /// <summary>
        /// Index of the next phrase to hand out; only ClearPhraseNum resets it.
        /// </summary>
        private int phraseNum = 0;

        [SerializeField]
        private List<string> _receiptNames = new List<string>();
        [SerializeField]
        private List<ItemInteractive> _keys = new List<ItemInteractive>();
        [SerializeField]
        private List<ItemInteractiveAction> _values = new List<ItemInteractiveAction>();

        /// <summary>
        /// Determines whether boiler with specified items can cook this receipt.
        /// </summary>
        /// <returns><c>true</c> if this boiler can cook with specified items; otherwise, <c>false</c>.</returns>
        /// <param name="items">Items.</param>
        public virtual bool CanCook(List<ItemInteractive> items)
        {
            // The base returns false, so a receipt of exactly this type never matches in the
            // boiler's search.
            return false;
        }

        public ItemInteractiveAction GetAction(ItemInteractive item)
        {
            return _actions.GetAction(item);
        }

        public virtual void EditorDraw()
        {
            _actions.Draw();
        }

        public void ClearPhraseNum()
        {
            phraseNum = 0;
        }

        /// <summary>
        /// Hands out phrases in list order, each one once, then empty strings until ClearPhraseNum.
        /// Example: with two phrases, calls return [0], then [1], then empty every time after.
        /// </summary>
        public virtual string GetCharacterPhraseId()
        {
            if (CharacterPhrasesId.Count > phraseNum)
            {
                return CharacterPhrasesId[phraseNum++];
            }

            return string.Empty;
        }

        /// <summary>
        /// The lists are cleared first because SaveReceiptActions only appends.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _receiptNames.Clear();
            _keys.Clear();
            _values.Clear();

            ActionContainer.SaveReceiptActions(Name, _actions, new ActionContainer.Backup { ReceiptNames = _receiptNames, Keys = _keys, Values = _values });
        }

        /// <summary>
        /// Entries are filtered by the current Name, which Unity has already restored by the time
        /// this runs.
        /// </summary>
        public void OnAfterDeserialize()
        {
            ActionContainer.LoadReceiptActions(Name, _actions, new ActionContainer.Backup { ReceiptNames = _receiptNames, Keys = _keys, Values = _values });
        }
    }
}
