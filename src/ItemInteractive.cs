/*
 * Holds the state and behaviour of a clickable scene item that can be picked up, stored in the
 * inventory, checked as the product of two parent items, and saved and loaded. A left click goes
 * from OnMouseOver to Interact, which either has the main character object to the item in hand or
 * moves this item into the inventory. TryToStoreItem decides whether a received item goes into the
 * inventory or into the hand. Uncountable items keep HowMany clamped to 0..1 in Copy, OnSave and
 * OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LostInBardo.Extensions;
using UnityEngine;

namespace LostInBardo
{
	/// <summary>
	/// The collider is what lets OnMouseOver fire, and its enabled state is saved and restored.
	/// </summary>
	[RequireComponent(typeof(Collider2D))]
	public class ItemInteractive : BaseItem
	{
		[SerializeField]
		bool _isUncountable;
		
		public Sprite InventoryItemSprite;
		public Sprite AlternativeItemSprite;

		public RecieptParents Parents = new RecieptParents();
		public int HowMany = 1;
		public int TakeMax = 3;
		public float OnTakenPhraseDelay;
		public List<ItemInteractive> _compatibleItems = new List<ItemInteractive>();
		[SerializeField]
		List<CantCombineReactionData> _cantCombineReactions = new List<CantCombineReactionData>();

		public bool IsUncountable { get { return _isUncountable; } }
		public IEnumerable<CantCombineReactionData> CantCombineReactions { get { return _cantCombineReactions; } }

		public event Action<ItemInteractive> ItemClicked;

		/// <summary>
		/// Returns null when the object has no BoxWithStrings, and otherwise asks it for the next
		/// "OnTaken" string on every read.
		/// </summary>
		public string OnTakenPhrase { get {
				var b = GetComponent<BoxWithStrings> ();
				return b ? b.GetNextString ("OnTaken") : null;
			}
		}

		public void Copy (ItemInteractive from)
		{
			InventoryItemSprite = from.InventoryItemSprite;
			Parents.Mother = from.Parents.Mother;
			Parents.Father = from.Parents.Father;
			HowMany = from.HowMany;
			TakeMax = from.TakeMax;
			Parents.Father = from.Parents.Father;
			_isUncountable = from.IsUncountable;
			HowMany = from.IsUncountable ? from.HowMany.Clamp(0, 1) : from.HowMany;
			TakeMax = from.IsUncountable ? HowMany : from.TakeMax;
			// Both lists are copied into new lists, so later edits to this item's lists leave the
			// source unchanged.
			_compatibleItems = new List<ItemInteractive>(from._compatibleItems);
			_cantCombineReactions = new List<CantCombineReactionData>(from.CantCombineReactions);
			OnTakenPhraseDelay = from.OnTakenPhraseDelay;
		}

		public virtual void Interact(ItemInteractive inHandItem)
		{
			// Any item in hand gets the "I_Cant_Do_It" reply, and the item is not taken.
			if(inHandItem != null){
				var b = InterfaceManager.Instance.GetComponent<BoxWithStrings> ();
				if(b != null){
					TextBubbleManager.Instance.ShowMainCharacterPhrase(b.GetNextString("I_Cant_Do_It"));
				}
			} else if(Item_Interactive_Take)
				{
				TextBubbleManager.Instance.ShowMainCharacterPhrase(OnTakenPhrase , OnTakenPhraseDelay);
				InterfaceManager.Instance.MoveToInventory(this);
				}	
		}

		public bool TryToStoreItem (ItemInteractive someItem)
		{
			// This path is taken only when more than one item is being dragged or the inventory
			// already holds this item. Otherwise the item goes straight into the hand.
			if (InterfaceManager.Instance.CurrentlyDraggedCount > 1 || InventoryData.Instance.InventoryContainsItem(someItem)) {

				switch (InventoryData.Instance.PutItemToInventory (someItem.Item_Id))
				{
				case PutToInventoryResult.Success:
					InterfaceManager.Instance.AnimateReceiptDone();
					InterfaceManager.Instance.RemoveItemFromHand(false);
					TextBubbleManager.Instance.ShowMainCharacterPhrase(someItem.OnTakenPhrase, someItem.OnTakenPhraseDelay);
					return true;
				case PutToInventoryResult.ItemMax:
					InterfaceManager.Instance.SayTakeMax(someItem);
					return false;
				case PutToInventoryResult.InventoryFull:
					InterfaceManager.Instance.SayInventoryIsFull();
					return false;
				default:
					// Any result the three cases do not cover throws.
					throw new ArgumentException();
				}
			} else {
				InterfaceManager.Instance.AddItemInHand(someItem);
				InterfaceManager.Instance.AnimateReceiptDone();
				TextBubbleManager.Instance.ShowMainCharacterPhrase(someItem.OnTakenPhrase, someItem.OnTakenPhraseDelay);
				return true;
			}
		}

		public bool IsCookedFromItems (ItemInteractive a, ItemInteractive b)
		{
			// Matches in either order: with Mother X and Father Y, both (X, Y) and (Y, X) return
			// true.
			return Parents.Mother == a && Parents.Father == b || Parents.Mother == b && Parents.Father == a;
		}

		protected override void OnMouseOver ()
		{
			if (InterfaceManager.Instance.IsBusy)
				return;
			if (InterfaceManager.Instance.MainMenu)
				return;

			if (Input.GetMouseButtonDown (0)) {
				// A click that skips an event is used up by the skip and does not reach Interact.
				if (InterfaceManager.Instance.DoTrySkipEvent ())
					return;
				Interact (InterfaceManager.Instance.CurrentlyDragged);
			}
			base.OnMouseOver ();
		}

		public override SaveValues OnSave ()
		{
			var s = base.OnSave ();
			// Writes "HowMany" and "Collider", the two keys OnLoad reads back.
			s.AddInt ("HowMany", IsUncountable ? HowMany.Clamp (0, 1) : HowMany);
			s.AddBool ("Collider", GetComponent<Collider2D> ().enabled);
			return s;
		}

		public override void OnLoad (SaveValues values)
		{
			base.OnLoad (values);
			HowMany = IsUncountable ? values.Integers ["HowMany"].Clamp (0, 1) : values.Integers ["HowMany"];
			GetComponent<Collider2D> ().enabled = values.Bools ["Collider"];
		}

		protected override void OnEnable ()
		{
			// A countable item with none left hides itself on enable. Uncountable items stay
			// visible even at zero.
			if (!IsUncountable && HowMany == 0) {
				gameObject.SetActive (false);
			}
			base.OnEnable ();
		}
	}
}
