/*
 * Drives a character that reacts to whatever item is used on it. Wheat plants an egg object under
 * EggLocator, while peppered wheat temporarily swaps the examine and description strings. Other
 * known items and empty-handed clicks each run their own scenario, chosen partly by whether an egg
 * is present. While the EarthquakeQueued variable is 1, all of this is bypassed in favour of the
 * base behaviour. Update detects when the egg has been deactivated elsewhere and resets to the
 * waiting state. Save and load persist only whether an active egg exists, recreating it through
 * PlantEgg without an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
	public class KuritoNPC : ItemInteractive
    {
        [SerializeField]
        private ItemInteractive Wheat;
        [SerializeField]
        private ItemInteractive PepperedWheat;
        [SerializeField]
        private ItemInteractive Pepper;
        [SerializeField]
        private ItemInteractive EmptyBottle;
        [SerializeField]
        private ItemInteractive BottleWine;
        [SerializeField]
        private ItemInteractive Plate;

        [SerializeField]
        private ScenarioData ScenarioPlaceWheat;
        [SerializeField]
        private ScenarioData ScenarioPlacePepperedWheat;
        [SerializeField]
        private ScenarioData ScenarioGiveWheatToEggedKurito;
        [SerializeField]
        private ScenarioData ScenarioGivePepper;
        [SerializeField]
        private ScenarioData ScenarioGivePlate;
        [SerializeField]
        private ScenarioData ScenarioGivePlateYesEgg;
        [SerializeField]
        private ScenarioData ScenarioGiveBottleWine;
        [SerializeField]
        private ScenarioData ScenarioGiveEmptyBottle;
        [SerializeField]
        private ScenarioData ScenarioOnEggClick;
        [SerializeField]
        private ScenarioData ScenarioOnNoEggClick;

        [SerializeField]
        private GameObject EggPrefab;
        [SerializeField]
        private Transform EggLocator;

        /// <summary>
        /// These are names of string boxes that get assigned to ExamineStringBox as the egg and
        /// peppered-wheat states change.
        /// </summary>
        [SerializeField]
        private string _noEggStringBox = "SaySomethingAboutItem";
        [SerializeField]
        private string _withEggStringBox = "ChickWithEgg";
        [SerializeField]
        private string _dragonExamine = "DragonExamine";
        [SerializeField]
        private string _dragonDescription = "DragonDescription";

        /// <summary>
        /// Goes false when an egg is planted, and back to true when Update finds the egg
        /// deactivated.
        /// </summary>
        public bool WaitingForWheats = true;
        public bool Agonizing;
        public bool RunAway;

        private BoxWithStrings _strings;
        private GameObject _egg;
        private Animator _animator;

        /// <summary>
        /// Completion callback of the peppered-wheat scenario: it drops the dragon description and
        /// restores the examine box that matches whether an egg object exists.
        /// </summary>
        private void OnPepperedWheatScenarioFinished()
        {
            ItemDescriptionOverrideTag = null;

            if (_egg != null)
            {
                ExamineStringBox = _withEggStringBox;
            }
            else
            {
                ExamineStringBox = _noEggStringBox;
            }
        }

        public override void Interact(ItemInteractive item)
        {
            var variables = StateItemVariables.Instance;
            // While this flag is set, every interaction, with or without an item, skips the
            // item-specific scenarios below.
            bool earthquakeQueued = variables.GetValue("EarthquakeQueued") == 1;
            if (earthquakeQueued)
            {
                base.Interact(item);
                return;
            }

            if (item == Wheat)
            {
                // Wheat is taken from the hand only when no egg is present; the egg is planted
                // after the placing scenario completes, with loaded false so analytics is sent.
                // With an egg already present, the wheat stays in the hand.
                if (WaitingForWheats)
                {
                    InterfaceManager.Instance.RemoveItemFromHand(false);

                    ScenarioPlaceWheat.Execute(() => PlantEgg(false));
                }
                else
                {
                    ScenarioGiveWheatToEggedKurito.Execute();
                }
            }
            else if (item == PepperedWheat)
            {
                // Peppered wheat is consumed whatever the egg state. The dragon strings apply
                // until the placing scenario finishes.
                InterfaceManager.Instance.RemoveItemFromHand(false);

                ExamineStringBox = _dragonExamine;
                ItemDescriptionOverrideTag = _strings.GetNextStringId(_dragonDescription);
                ScenarioPlacePepperedWheat.Execute(OnPepperedWheatScenarioFinished);
            }
            else if (item == Pepper)
            {
                ScenarioGivePepper.Execute();
            }
            else if (item == EmptyBottle)
            {
                ScenarioGiveEmptyBottle.Execute();
            }
            else if (item == BottleWine)
            {
                ScenarioGiveBottleWine.Execute();
            }
            else if (WaitingForWheats && item == Plate)
            {
                // The plate scenario differs depending on whether an egg has been planted.
                ScenarioGivePlate.Execute();
            }
            else if (!WaitingForWheats && item == Plate)
            {
                ScenarioGivePlateYesEgg.Execute();
            }
            else if (item != null)
            {
                // Any other held item gets the base reaction; only an empty hand reaches the click
                // scenarios below.
                base.Interact(item);
            }
            else if (WaitingForWheats)
            {
                ScenarioOnNoEggClick.Execute();
            }
            else
            {
                ScenarioOnEggClick.Execute();
            }
        }

        /// <summary>
        /// Does nothing when there is no egg. The egg prefab is expected to carry a Collider2D.
        /// </summary>
        public void EggColliderEnable()
        {
            if (_egg != null)
            {
                _egg.GetComponent<Collider2D>().enabled = true;
            }
        }

        public void EggColliderDisable()
        {
            if (_egg != null)
            {
                _egg.GetComponent<Collider2D>().enabled = false;
            }
        }
        /// <summary>
        /// Also called from OnLoad, so it must not depend on the wheat having been removed from the
        /// hand; a loaded egg is not reported to analytics again.
        /// </summary>
        private void PlantEgg(bool loaded)
        {
            WaitingForWheats = false;
            // The egg is created at the locator and parented to it, so it follows the locator. Its
            // collider starts disabled until EggColliderEnable is called.
            _egg = Instantiate(EggPrefab, EggLocator.position, Quaternion.identity);
            _egg.transform.SetParent(EggLocator);
            _egg.layer = 21;
            EggColliderDisable();
            _animator.SetBool("EggPlanted", true);
            ExamineStringBox = _withEggStringBox;

            if (!loaded)
            {
                AnalyticsSender.Instance.SendEvent("kurito_egg", new Dictionary<string, object>
                { {"time_from_beginning", AnalyticsHelper.Instance.GetTimerValue("Total") },}
                );
            }
        }

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _strings = GetComponent<BoxWithStrings>();
        }

        void Update()
        {
            // The egg's removal is detected by polling for it being deactivated. Destroy takes
            // effect at the end of the frame, after which Unity's overloaded null check makes _egg
            // compare equal to null, so this reset runs once.
            if (_egg != null && !_egg.activeSelf)
            {
                WaitingForWheats = true;
                _animator.SetBool("EggPlanted", false);
                Destroy(_egg);
                ExamineStringBox = _noEggStringBox;
            }
        }

		public override SaveValues OnSave()
		{
			var save = base.OnSave();
			// An egg that was deactivated but not yet cleaned up by Update is saved as absent.
			save.AddBool("egg", _egg != null && _egg.activeSelf);
			return save;
		}

		public override void OnLoad(SaveValues values)
		{
			base.OnLoad(values);
			var egg = values.Bools["egg"];
			// A false value leaves the current state untouched rather than removing an existing
			// egg.
			if (egg)
			{
				PlantEgg(true);
			}
		}
    } 
}
