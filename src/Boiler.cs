/*
 * Runs the cooking pot. Items dropped in are checked against the ordered receipt list, and the
 * first receipt that can cook them sets the soup colour, description and phrases; soup containers
 * then take the cooked result through that receipt's actions. Item actions and receipt actions
 * live in ActionContainer dictionaries that are flattened into serialized lists around Unity
 * serialization. Soup colour changes run as one coroutine at a time, tracked in
 * _colorizeCoroutine, and Update maps the Boiling level onto fire, smoke and bubble effects.
 * OnSave and OnLoad persist the inserted items, the cooked receipt name and whether the
 * first-ingredient scenario has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Boiler class which can cook in different scenarios called recipes.
    /// </summary>
    [Serializable]
    public class Boiler : ItemInteractive, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Items put in since the last clear, in insertion order. Receipts test this list, and
        /// after a load an entry is null when its id was not found in the inventory.
        /// </summary>
        [SerializeField]
        private List<ItemInteractive> _insertedItems = new List<ItemInteractive>();
        /// <summary>
        /// Cleared on the first ingredient so that FirstIngridientScenario runs once. ClearBoiler
        /// does not set it back; only OnLoad restores it.
        /// </summary>
        private bool _firstIngridient = true;

        /// <summary>
        /// Keys used in SaveValues. Changing them stops existing saves from loading these values.
        /// </summary>
        private const string InsertedItemsKey = "InsertedItems";
        private const string CookedReceiptKey = "CookedResceipt";
        private const string FirstIngridientKey = "FirstIngridient";

        /// <summary>
        /// Search order matters: OnBoilerClicked takes the first receipt whose CanCook passes, and
        /// ReceiptUp and ReceiptDown change that order.
        /// </summary>
        [HideInInspector][SerializeField]
        private List<BoilerReceipt> _receipts = new List<BoilerReceipt>();

        /// <summary>
        /// Actions for the ingredients themselves (an item to hand back, a phrase to say). They are
        /// rebuilt from _receiptNames, _keys and _values after deserialization.
        /// </summary>
        [HideInInspector][SerializeField]
        private ActionContainer _actions = new ActionContainer();

        [SerializeField]
        private Color _defaultSoupColor;
        /// <summary>
        /// Fallback colours, matched by Item_Id, that BoilerBump uses when no receipt matches.
        /// </summary>
        [SerializeField]
        private BoileritemColor[] _itemColors = new BoileritemColor[0];

        /// <summary>
        /// Items that take soup out rather than go in; their actions come from the last cooked
        /// receipt.
        /// </summary>
        [SerializeField]
        private ItemInteractive[] _soupContainers = new ItemInteractive[0];
        [SerializeField] private ScenarioData FirstIngridientScenario;

        [SerializeField]
        private Animator _waterAnimator;

        /// <summary>
        /// Heat level read every frame by Update. The thresholds 0.4, 2, 3, 4 and 5 switch effects
        /// on in steps.
        /// </summary>
        [Range(0f, 5f)]
        public float Boiling;
        public float timeOfColorizing = 2f;
        public float timeOfBoiling;

        public GameObject Water;
        public GameObject Smoke;
        public GameObject WaterBubbles;
        [SerializeField]
        private GameObject WaterSparkles;
        public GameObject Bubble_fx_1;
        public GameObject Bubble_fx_2;
        public GameObject Bubble_fx_3;
        public ParticleSystem FireBig;
        public ParticleSystem Fire_Sparkles;
        private ParticleSystem _smokePS;

        /// <summary>
        /// Colour currently shown, so a new fade starts from wherever the previous one stopped.
        /// </summary>
        private Color _currentSoupColor;

        private Coroutine _colorizeCoroutine;

        /// <summary>
        /// Receipt whose result a soup container can take; null means nothing is ready.
        /// </summary>
        private BoilerReceipt _lastCookedReceipt;

        private BoxWithStrings _stringsBox;

        /// <summary>
        /// Flattened copy of _actions for serialization, with every entry tagged "Boiler".
        /// </summary>
        [SerializeField]
        private List<String> _receiptNames = new List<String>();
        [SerializeField]
        private List<ItemInteractive> _keys = new List<ItemInteractive>();
        [SerializeField]
        private List<ItemInteractiveAction> _values = new List<ItemInteractiveAction>();

        public ActionContainer Actions
        {
            get { return _actions; }
        }

        /// <summary>
        /// Read-only view over the live list, so changes go through the methods below.
        /// </summary>
        public ReadOnlyCollection<BoilerReceipt> Receipts
        {
            get { return _receipts.AsReadOnly(); }
        }

        public void AddReceipt(BoilerReceipt receipt)
        {
            _receipts.Add(receipt);
        }

        public void ClearReceipts()
        {
            _receipts.Clear();
        }

        /// <summary>
        /// Swaps the receipt with the one before it; index 0 stays in place. Example: index 2 swaps
        /// receipts 1 and 2, so the moved receipt is tried earlier when cooking.
        /// </summary>
        public void ReceiptUp(int index)
        {
            if (index > 0)
            {
                var copy = _receipts[index - 1];
                _receipts[index - 1] = _receipts[index];
                _receipts[index] = copy;
            }
        }

        /// <summary>
        /// Swaps the receipt with the one after it; the last index stays in place.
        /// </summary>
        public void ReceiptDown(int index)
        {
            if (index < _receipts.Count - 1)
            {
                var copy = _receipts[index + 1];
                _receipts[index + 1] = _receipts[index];
                _receipts[index] = copy;
            }
        }

        public void DeleteReceipt(BoilerReceipt receipt)
        {
            _receipts.Remove(receipt);
        }

        public void EditorDraw()
        {
            _actions.Draw();
        }

        public override void Interact(ItemInteractive item)
        {
            OnBoilerClicked(item);
        }

        /// <summary>
        /// Caches the smoke particle system and the string box used for phrases, and starts the
        /// soup at the default colour.
        /// </summary>
        private void Awake()
        {
            _smokePS = Smoke.GetComponent<ParticleSystem>();
            _currentSoupColor = _defaultSoupColor;

            _stringsBox = GetComponent<BoxWithStrings>();
        }

        /// <summary>
        /// Empties the pot and fades from the current colour back to the default over one second,
        /// stopping any fade in progress first.
        /// </summary>
        public void ClearBoiler()
        {
            _waterAnimator.SetBool("FoodPlaced", false);
            _insertedItems.Clear();
            _lastCookedReceipt = null;

            if (_colorizeCoroutine != null)
            {
                StopCoroutine(_colorizeCoroutine);
            }

            _colorizeCoroutine = StartCoroutine(ColorizeSoupFromItem(_currentSoupColor, _defaultSoupColor, 1f, false));

            // Resets each receipt's phrase counter so its phrases play again from the first.
            foreach (var receipt in _receipts)
            {
                receipt.ClearPhraseNum();
            }

            ExamineStringBox = DefaultExamineStringBox;

            ItemDescriptionOverrideTag = null;
        }

        /// <summary>
        /// Handles a click with itemProp in hand in three cases: a compatible ingredient goes into
        /// the pot, a soup container takes the last cooked result, and anything else gets a refusal
        /// phrase.
        /// </summary>
        private void OnBoilerClicked(ItemInteractive itemProp)
        {
            if (_compatibleItems.Any(item => item == itemProp))
            {
                BoilerReceipt curRec = null;

                // On the very first ingredient the scenario runs instead, and its completion
                // callback re-enters this method with the same item. The flag is already false by
                // then, so the item is added normally.
                if (_firstIngridient && itemProp != null)
                {
                    _firstIngridient = false;
                    FirstIngridientScenario.Execute(() => OnBoilerClicked(itemProp), false);
                    return;
                }

                if (itemProp != null)
                {
                    _insertedItems.Add(itemProp);
                    ItemInteractiveAction action = _actions.GetAction(itemProp);
                    if (action != null)
                    {
                        // An action with GetIt gives the player an item instead of consuming the
                        // held one. Otherwise the held item is taken from the hand unless it is
                        // uncountable.
                        if (action.GetIt != null)
                        {
                            TryToStoreItem(action.GetIt);
                        }
                        else if (!itemProp.IsUncountable)
                        {
                            InterfaceManager.Instance.RemoveItemFromHand(false);
                        }

                        if (action.SayIt != string.Empty)
                        {
                            TextBubbleManager.Instance.ShowMainCharacterPhrase(Localisation.GetString(action.SayIt, false));
                        }
                    }
                    else if(!itemProp.IsUncountable)
                    {
                        InterfaceManager.Instance.RemoveItemFromHand(false);
                    }

                    foreach (var reciept in _receipts)  // Detecting cooked receipt with added items
                    {
                        if (reciept.CanCook(_insertedItems))
                        {
                            curRec = reciept;
                            break;
                        }
                    }

                    // A phrase is shown only while the receipt still has unused phrases. The
                    // result is set again only when it differs from the last one, so a repeated
                    // match does not re-apply the description.
                    if (curRec != null)
                    {
                        string str = curRec.GetCharacterPhraseId();
                        if (str != string.Empty)
                        {
                            TextBubbleManager.Instance.ShowMainCharacterPhrase(Localisation.GetString(str, false), 1f);
                        }

                        SoundDispatcher.Instance.PlaySound("Kitchen_EatReady");

                        if (_lastCookedReceipt != curRec)
                        {
                            SetCookedReceipt(curRec);
                        }
                    }

                    if (curRec == null || curRec.Type == ReceiptTypes.IngredientsSame)   // Detecting nonsense combinations
                    {
                        // An IngredientsSame match still plays its phrase and sound above, but it
                        // counts as not ready: the cooked result is dropped and the examine and
                        // description strings switch to the not-ready texts.
                        _lastCookedReceipt = null;
                        ExamineStringBox = "SomethingNotReadyExamine";
                        ItemDescriptionOverrideTag = _stringsBox.GetNextStringId("SomethingNotReady");
                    }

                    _waterAnimator.SetBool("FoodPlaced", true);

                    // Runs for every inserted item, matched or not, to shake the pot and fade the
                    // soup colour.
                    BoilerBump(itemProp, curRec);

                    StartCoroutine(Bulk());
                }
            }
            else if(_soupContainers.Any(item => item == itemProp))
            {
                // A container gets something only when a receipt is cooked. Otherwise it answers
                // with its own CantGetFromBoiler string, or with the boiler's CantTakeIt when it
                // has no string box.
                if (_lastCookedReceipt != null)
                {
                    var action = _lastCookedReceipt.GetAction(itemProp);
                    if (action != null)
                    {
                        bool showImpossible = false;
                        if (action.GetIt != null)
                        {
                            // When storing the result fails, the receipt's phrase is suppressed.
                            // An action without GetIt still says its phrase.
                            if (TryToStoreItem(action.GetIt))
                            {
                                SoundDispatcher.Instance.PlaySound("PourLiquid");
                            }
                            else
                            {
                                showImpossible = true;
                            }
                        }

                        if (action.SayIt != string.Empty && !showImpossible)
                        {
                            TextBubbleManager.Instance.ShowMainCharacterPhrase(Localisation.GetString(action.SayIt, false));
                        }
                    }
                }
                else
                {
                    var stringBox = itemProp.GetComponent<BoxWithStrings>();
                    TextBubbleManager.Instance.ShowMainCharacterPhrase(stringBox != null ? stringBox.GetNextString("CantGetFromBoiler") : _stringsBox.GetNextString("CantTakeIt"));
                }
            }
			else
			{
				TextBubbleManager.Instance.ShowMainCharacterPhrase(_stringsBox.GetNextString("CantTakeIt"));
			}
        }

        /// <summary>
        /// An empty DescriptionString keeps whatever description tag was set before.
        /// </summary>
        private void SetCookedReceipt(BoilerReceipt cookedreciept)
        {
            _lastCookedReceipt = cookedreciept;
            if (cookedreciept.DescriptionString != string.Empty)
            {
                ItemDescriptionOverrideTag = cookedreciept.DescriptionString;
            }
        }

        /// <summary>
        /// Prefers the cooked receipt's localised examine text. When that text is empty or nothing
        /// is cooked, it falls back to the base examine.
        /// </summary>
        public override void Examine()
        {
            string overrideString = string.Empty;

            if (_lastCookedReceipt != null)
            {
                overrideString = Localisation.GetString(_lastCookedReceipt.ExamineString, false);
            }

            if (!string.IsNullOrEmpty(overrideString))
            {
                TextBubbleManager.Instance.ShowMainCharacterPhrase(overrideString);
            }
            else
            {
                base.Examine();
            }
        }

        /// <summary>
        /// Plays the drop sound and shows the sparkles for 1.5 seconds. The coroutine is not
        /// tracked, so with overlapping drops each one hides the sparkles when its own timer ends.
        /// </summary>
        private IEnumerator Bulk()
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_ItemToBoiler");  
            WaterSparkles.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            WaterSparkles.SetActive(false);
        }

        /// <summary>
        /// Pushes the rigidbody down at 1.5 units per second with a random sideways speed between
        /// -0.4 and 0.4.
        /// </summary>
        public void ShakeBoiler()
        {
            gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-0.4f, 0.4f), -1.5f);
        }
        
        /// <summary>
        /// Picks the target colour: the receipt's soup colour, else the item's entry in
        /// _itemColors, else opaque black when the item has no entry. With neither an item nor a
        /// receipt it only shakes.
        /// </summary>
        private void BoilerBump(ItemInteractive item, BoilerReceipt receipt)
        {
            ShakeBoiler();

            Color soupColorFromItem  = new Color(0f,0f,0f);
            if (receipt != null)
			{
                soupColorFromItem = receipt.SoupColor;
            }
			else if (item != null)
            {
                int index = Array.FindIndex <BoileritemColor>(_itemColors, predefinedColor => predefinedColor.Item.Item_Id == item.Item_Id);
                if (index >= 0)
                {
                    soupColorFromItem = _itemColors[index].Color;
                }
            }
			else
			{
				return;
			}

            // Only one fade runs at a time. Stopping the old one lets the new fade start from
            // _currentSoupColor partway through.
            if (_colorizeCoroutine != null)
            {
                StopCoroutine(_colorizeCoroutine);
            }

            // Without a receipt the colour fades back to the default afterwards, so an unmatched
            // item only tints the soup briefly.
            _colorizeCoroutine = StartCoroutine(ColorizeSoupFromItem(_currentSoupColor, soupColorFromItem, timeOfColorizing, receipt == null));
        }

        /// <summary>
        /// Thresholds are checked in rising order and each later block overwrites the fire rates,
        /// so the highest level reached wins. Example: Boiling 3.5 gives sparkles 3, fire 100 and
        /// smoke 70, with WaterBubbles and Bubble_fx_1 on and Bubble_fx_2 and 3 off. Below 0.4 only
        /// the smoke drops to 0.4, and the fire keeps its last rates.
        /// </summary>
        private void Update()
        {
            if (Boiling >= 0.4f)
            {
                Fire_Sparkles.emissionRate = 1f;
                FireBig.emissionRate = 30f;
                _smokePS.emissionRate = 20f * Boiling;
                _smokePS.startColor = new Vector4(_defaultSoupColor.r, _defaultSoupColor.g, _defaultSoupColor.b, _smokePS.startColor.a);
            }
            else
            {
                Smoke.GetComponent<ParticleSystem>().emissionRate = 0.4f;
            }


            if (Boiling >= 2f)
            {
                Fire_Sparkles.emissionRate = 2f;
                FireBig.emissionRate = 60f;
                WaterBubbles.SetActive(true);
            }
            else
            {
                WaterBubbles.SetActive(false);
            }

            if (Boiling >= 3f)
            {
                Fire_Sparkles.emissionRate = 3f;
                FireBig.emissionRate = 100f;
                Bubble_fx_1.SetActive(true);
            }
            else
            {
                Bubble_fx_1.SetActive(false);
            }
            if (Boiling >= 4f)
            {
                Fire_Sparkles.emissionRate = 4f;
                FireBig.emissionRate = 150f;
                Bubble_fx_2.SetActive(true);
            }
            else
            {
                Bubble_fx_2.SetActive(false);
            }

            if (Boiling >= 5f)
            {
                Fire_Sparkles.emissionRate = 5f;
                FireBig.emissionRate = 200f;
                Bubble_fx_3.SetActive(true);
            }
            else { Bubble_fx_3.SetActive(false); }
        }

        /// <summary>
        /// Fades to toColor and holds for half a second. When reverse is set it fades back to the
        /// default over the same duration, then clears the handle so ClearBoiler and BoilerBump see
        /// no fade running.
        /// </summary>
        private IEnumerator ColorizeSoupFromItem(Color fromColor, Color toColor, float time, bool reverse)
        {
            yield return ColorizeSoupToColor(fromColor, toColor, time);
            yield return new WaitForSeconds(0.5f);

            if (reverse)
            {
                yield return ColorizeSoupToColor(toColor, _defaultSoupColor, time);
            }

            _colorizeCoroutine = null;
        }

        /// <summary>
        /// Blends linearly by the elapsed share of time and writes the result each frame to the
        /// water, the bubble particles and the three bubble sprites. Example: time 2 and timer 0.5
        /// give 25% toColor and 75% fromColor. The loop stops once timer passes time, so the last
        /// colour written comes from the final frame at or below time.
        /// </summary>
        private IEnumerator ColorizeSoupToColor(Color fromColor, Color toColor, float time)
        {
            float timer = 0f;

            while (timer <= time)
            {
                _currentSoupColor = new Vector4(timer / time * toColor.r + (time - timer) / time * fromColor.r,
                                                 timer / time * toColor.g + (time - timer) / time * fromColor.g,
                                                 timer / time * toColor.b + (time - timer) / time * fromColor.b,
                                                 timer / time * toColor.a + (time - timer) / time * fromColor.a);
                Water.GetComponent<SpriteRenderer>().color = _currentSoupColor;
                WaterBubbles.GetComponent<ParticleSystem>().startColor = _currentSoupColor;
                Bubble_fx_1.GetComponent<SpriteRenderer>().color = _currentSoupColor;
                Bubble_fx_2.GetComponent<SpriteRenderer>().color = _currentSoupColor;
                Bubble_fx_3.GetComponent<SpriteRenderer>().color = _currentSoupColor;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Stores the inserted item ids as one string with a comma after each id, e.g. "A,B,",
        /// skipping null entries. It also stores the cooked receipt's name, or an empty string when
        /// nothing is cooked.
        /// </summary>
        public override SaveValues OnSave()
        {
            SaveValues save = new SaveValues(gameObject.name);

            StringBuilder itemsId = new StringBuilder();

            foreach (var item in _insertedItems.Where(item => item != null))
            {
                itemsId.Append(item.Item_Id);
                itemsId.Append(',');
            }

            save.AddString(InsertedItemsKey, itemsId.ToString());
            save.AddString(CookedReceiptKey, _lastCookedReceipt != null ? _lastCookedReceipt.Name : string.Empty);
            save.AddBool(FirstIngridientKey, _firstIngridient);

            return save;
        }

        /// <summary>
        /// Expects both string keys to be present; the first-ingredient flag is optional. Restores
        /// the item list and the FoodPlaced flag, and when a receipt name matches, restores the
        /// cooked result with a fade from the default colour to its soup colour.
        /// </summary>
        public override void OnLoad(SaveValues values)
        {
            _insertedItems.Clear();
            if (values.Bools.ContainsKey(FirstIngridientKey))
            {
                _firstIngridient = values.Bools[FirstIngridientKey];
            }

            // RemoveEmptyEntries drops the empty piece after the trailing comma. Ids not found in
            // the inventory are added as null.
            var itemIds = values.Strings[InsertedItemsKey].Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < itemIds.Length; i++)
            {
                var itemId = itemIds[i];
                _insertedItems.Add(InventoryData.Instance.Items.Find(item => item.Item_Id == itemId));
            }

            _waterAnimator.SetBool("FoodPlaced", _insertedItems.Count > 0);

            var cookedReceipt = _receipts.Find(r => r.Name == values.Strings[CookedReceiptKey]);
            if (cookedReceipt == null)
            {
                return;
            }

            SetCookedReceipt(cookedReceipt);
            // The handle is stored, so a later fade stops this one.
            _colorizeCoroutine = StartCoroutine(ColorizeSoupFromItem(_defaultSoupColor, cookedReceipt.SoupColor, timeOfColorizing, false));
        }

        /// <summary>
        /// The dictionary's entries are copied into the three serialized lists. The lists are
        /// cleared first because SaveReceiptActions only appends.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _receiptNames.Clear();
            _keys.Clear();
            _values.Clear();

            ActionContainer.SaveReceiptActions("Boiler", _actions, new ActionContainer.Backup { ReceiptNames = _receiptNames, Keys = _keys, Values = _values });
        }

        /// <summary>
        /// Rebuilds _actions from the lists Unity has just filled.
        /// </summary>
        public void OnAfterDeserialize()
        {
            ActionContainer.LoadReceiptActions("Boiler", _actions, new ActionContainer.Backup { ReceiptNames = _receiptNames, Keys = _keys, Values = _values });
        }
    }
}
