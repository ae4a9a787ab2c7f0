/*
 * Keeps the player's inventory as pages of cells, shows one page at a time, and lets the player
 * pick up, drop, swap and combine items by clicking cells. Awake builds the first page, then waits
 * for the save system so LoadInventory can fill cells from the autosave, adding pages as needed.
 * Items enter through PutItemToInventory, which picks a cell with FindCellForItem, scrolls to that
 * cell's page and adds a page once every cell is full. Arrow and mouse-wheel scrolling go through
 * ChangeOffset, which wraps past either end and activates only the current page. Other code
 * reaches the component through the static Instance set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LostInBardo.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
	public class InventoryData : MonoBehaviour {
		private const string InventoryName = "Inventory";
		private const string InventoryShowTrigger = "Inventory_Show";
		private const string InventoryHideTrigger = "Inventory_Hide";

		[SerializeField] private AnimationCurve _cellPosAnimCurve;
		[SerializeField] private AnimationCurve _cellScaleAnimCurve;
		[SerializeField] private Transform _cellsRoot;
		[SerializeField] private GameObject _cellObject;
		[SerializeField] private GameObject _arrows;
		/// <summary>
		/// Cells per page; also the step by which the offset moves and the divisor that turns a
		/// cell index into a page index.
		/// </summary>
		[SerializeField] private int _visibleCellsCount;
		/// <summary>
		/// Local-space spacing between neighbouring cells, and with the page size the horizontal
		/// spacing between pages.
		/// </summary>
		[SerializeField] private int _cellsWidth = 16;
		[SerializeField] private float _scrollTime = 0.3f;

		/// <summary>
		/// Minimum gap between two mouse-wheel page turns in Update.
		/// </summary>
		[SerializeField] private int
			_mouseWheelScrollDelayMilliseconds = 500;

		public float CellFadeTime = 0.03f;
		public static InventoryData Instance;
		public List<ItemInteractive> Items = new List<ItemInteractive>();
		public GameObject Description;
		public Text DescriptionItemName;
		public Text DescriptionText;

		/// <summary>
		/// Cells of all pages in order; each cell's CellNumber is kept at its list index plus one,
		/// which CellClicked relies on when it indexes with cellNum - 1.
		/// </summary>
		private readonly List<InventoryCell> _inventory = new List<InventoryCell>();
		/// <summary>
		/// Page root objects, one per page, in page order; a cell's CellGroup is its page's index
		/// here.
		/// </summary>
		private readonly List<Transform> _cellGroups = new List<Transform>();
		private Animator _inventoryAnimator;
		private CanvasGroup _inventoryCanvasGroup;
		/// <summary>
		/// Zero-based index of the first cell on the shown page, so page = _offset /
		/// _visibleCellsCount.
		/// </summary>
		private int _offset;

		public bool OverInventoryCell { get { return _inventory.Any(cell => cell.CurrentlyOver); } }
		public bool OverArrow { get { return _arrows.GetComponentsInChildren<InventoryArrow>().Any(arrow => arrow.MouseOver); } }
		/// <summary>
		/// Exclusive end of the shown range, in the same zero-based terms as _offset.
		/// </summary>
		private int _offsetEnd { get { return _offset + _visibleCellsCount; } }
		/// <summary>
		/// Setting goes through ChangeOffset so wrapping and page activation happen too.
		/// </summary>
		private int Offset { get { return _offset; } set { ChangeOffset(value); } }
		private DateTime _lastScrollTime;

		/// <summary>
		/// Reads the static Instance, so it only works once Awake has run.
		/// </summary>
		public static void DeanimateAllCells() {
			foreach (InventoryCell item in Instance._inventory)
				item.AnimationDescriptionOff();
		}

		public IEnumerable<InventoryCell> GetInventoryContents() {
			return _inventory;
		}

		/// <summary>
		/// Prefers a cell already holding this id, then the first empty cell on the shown page,
		/// then the first empty cell anywhere; returns null when no cell fits.
		/// </summary>
		public InventoryCell FindCellForItem(string id) {
			var same_empty_stack =
				_inventory.Find(cell => CellVisible(cell.CellNumber) && cell.Item == null);

			return _inventory.Find(cell => cell.ItemId == id)
			       ?? same_empty_stack
			       ?? _inventory.Find(cell => cell.Item == null);
		}

		public PutToInventoryResult PutItemToInventory(string id, bool animated = false,
			InventoryCell usedCell = null, int count = 1, bool ignoreLimit = false) {
			var item = Items.Find(itemProp => itemProp.Item_Id == id);
			InterfaceManager.Instance.wasDragged = false;
			usedCell = usedCell ?? FindCellForItem(item.Item_Id);
			if (item == null || usedCell == null) {
				AddGroup();
				return PutItemToInventory(id, animated, usedCell, count);
			}

			// A countable item stops at TakeMax unless ignoreLimit is set; an uncountable one
			// stops at one, even with ignoreLimit.
			if ((!ignoreLimit && usedCell.Count >= item.TakeMax) || (item.IsUncountable && usedCell.Count >= 1))
				return PutToInventoryResult.ItemMax;

			if (usedCell.Item == null && SoundDispatcher.Instance != null)
				SoundDispatcher.Instance.PlaySound("Inventory_NewItem");

			// Example with 4 cells per page: cell 7 gives index 6; if the offset is 0 the range is
			// 0 to 3, so the offset moves to (6 / 4) * 4 = 4, the second page.
			var calculatedOffset = usedCell.CellNumber - 1;

			if (calculatedOffset >= _offsetEnd || calculatedOffset < _offset)
				Offset = (calculatedOffset / _visibleCellsCount) * _visibleCellsCount;

			if (animated)
				usedCell.AddItemToCellAnimated(item, InterfaceManager.Instance.UiCamera.ScreenToWorldPoint(Input.mousePosition), count);
			else
				usedCell.AddItem(item, count);

			// Keeps at least one empty cell by adding a page when this item filled the last one.
			CheckRoom();
			return PutToInventoryResult.Success;
		}

		/// <summary>
		/// Only starts the use animation on the first cell holding the id; returns false when no
		/// cell holds it.
		/// </summary>
		public bool UseItem(string id) {
			var cell = _inventory.Find(inv_cell => inv_cell.ItemId == id);
			if (cell != null) {
				cell.AnimateUseItem();
				return true;
			} else
				return false;
		}

		public void ArrowClicked(bool right) {
			if (InterfaceManager.Instance.IsBusy)
				return;
			foreach (InventoryCell cell in _inventory)
				cell.ResetItemAnimation();
			// Moves a whole page; ChangeOffset wraps from the last page to the first and from the
			// first to the last.
			Offset += (right ? +1 : -1) * _visibleCellsCount;
		}

		public void CellClicked(int cellNum) {
			// Clicks on cells of hidden pages or past the list are ignored.
			if (!CellVisible(cellNum) || cellNum > _inventory.Count)
				return;
			InventoryCell cell = _inventory[cellNum - 1];
			if (cell.AnimationInProgress)
				return;
			ItemInteractive currently_dragged = InterfaceManager.Instance.CurrentlyDragged;
			ItemInteractive item = cell.Item;

			// Empty hand on a filled cell: the left button lifts the whole stack into the hand,
			// the right button shows a poster or book, or examines the item.
			if (item && currently_dragged == null) {
				if (Input.GetMouseButtonDown(0)) {
					if (InterfaceManager.Instance.DoTrySkipEvent())
						return;
					InterfaceManager.Instance.wasDragged = false;
					int count = cell.Count;
					cell.RemoveItem();
					InterfaceManager.Instance.AddItemInHand(item, count, cell);
					SoundDispatcher.Instance.PlaySound("Inventory_PickItemFromInventory");
				}

				if (Input.GetMouseButtonDown(1)) {
					if (InterfaceManager.Instance.DoTrySkipEvent())
						return;
					var itemPoster = item as ItemPoster;
					if (itemPoster != null)
						itemPoster.ShowPoster();
					var itemBook = item as ItemBook;
					if (itemBook != null)
						itemBook.ShowBook();
					if (itemPoster == null && itemBook == null)
						item.Examine();
				}
			} else if (!cell.Item && currently_dragged != null) {
				InterfaceManager.Instance.wasDragged = true;
				cell.AddItem(currently_dragged, InterfaceManager.Instance.CurrentlyDraggedCount);
				SoundDispatcher.Instance.PlaySound("Inventory_DropItem");
				InterfaceManager.Instance.RemoveItemFromHand();
			} else if (item && currently_dragged != null) {
				ItemInteractive cookedItem = null;
				// Uses the first prototype in Items that is made from these two items, whichever
				// order they are in.
				foreach (ItemInteractive itemProto in Items) {
					var cookable = itemProto.IsCookedFromItems(item, currently_dragged);
					if (cookable) {
						cookedItem = itemProto;
						break;
					}
				}

				if (cookedItem != null) {
					var contains = InventoryContainsItem(cookedItem);
					var freeCellsCount = _inventory.Count(go => go.Item == null);

					// With no cell already holding the result, more than one item in hand, fewer
					// than two free cells and more than one item in the cell, a page is added and
					// the click is handled again.
					if (contains == null && InterfaceManager.Instance.CurrentlyDraggedCount > 1&& freeCellsCount < 2 && cell.Count > 1) {
						AddGroup();
						CellClicked(cellNum);
						TextBubbleManager.Instance.ShowMainCharacterPhrase(cookedItem.OnTakenPhrase, cookedItem.OnTakenPhraseDelay);
					} else {
						if (contains != null && (contains.Count >= cookedItem.TakeMax || (cookedItem.IsUncountable && contains.Count >= 1))) {
							InterfaceManager.Instance.SayTakeMax(cookedItem);
						} else {
							if (!currently_dragged.IsUncountable)
								InterfaceManager.Instance.RemoveItemFromHand(false);
							// When the target stack keeps something after use, or the result
							// already has a cell, the result goes to its own cell; otherwise the
							// single target item is replaced by the result in place.
							if ((cell.Count > 1 || cell.Item.IsUncountable || contains != null)) {
								if (!cell.Item.IsUncountable) 
									cell.RemoveItem(false);
								var usedCell = FindCellForItem(cookedItem.Item_Id);
								if (CellVisible(usedCell.CellNumber)) {
									PutItemToInventory(cookedItem.Item_Id, true, usedCell);
								} else {
									// The result's cell is on a hidden page, so the view jumps to
									// that page first and the item is added without animation once
									// the switch is done.
									ChangeOffset(((usedCell.CellNumber - 1)/_visibleCellsCount) * _visibleCellsCount, () => PutItemToInventory(cookedItem.Item_Id, false, usedCell));
								}
								SoundDispatcher.Instance.PlaySound("Inventory_CombineItems");
							} else {
								cell.AddItem(cookedItem);
							}
							SoundDispatcher.Instance.PlaySound("Inventory_CombineItems");
							InterfaceManager.Instance.AnimateReceiptDone();
							TextBubbleManager.Instance.ShowMainCharacterPhrase(cookedItem.OnTakenPhrase, cookedItem.OnTakenPhraseDelay);
						}
					}
				} else if (item == currently_dragged) {
					cell.AddItem(InterfaceManager.Instance.CurrentlyDragged, InterfaceManager.Instance.CurrentlyDraggedCount);
					InterfaceManager.Instance.RemoveItemFromHand();
				} else {
					ScenarioData reaction;
					IEnumerable<string> text;
					// Either item may define the reaction; the clicked one is asked first.
					var canReact = item.CanReactWhenCantCombine(currently_dragged, out reaction, out text);
					if (!canReact) {
						canReact = currently_dragged.CanReactWhenCantCombine(item, out reaction, out text);
					}

					if (canReact) {
						cell.PlayItemBumpAnimation();
						SoundDispatcher.Instance.PlaySound("Inventory_CantCombine");
						if (reaction != null) {
							reaction.Execute();
						} else if (text != null) {
							TextBubbleManager.Instance.ShowMainCharacterPhrase(text.ToArray());
						}
					} else {
						// With no reaction defined, the two stacks change places: the cell takes
						// the held stack and the hand takes the cell's former stack.
						var cached = item;
						var cachedCount = cell.Count;
						cell.AddItem(currently_dragged, InterfaceManager.Instance.CurrentlyDraggedCount);
						InterfaceManager.Instance.AddItemInHand(cached, cachedCount);
						InterfaceManager.Instance.wasDragged = true;
						SoundDispatcher.Instance.PlaySound("Inventory_SwipeItems");
					}
				}
			}
		}

		/// <summary>
		/// Matches by item reference, not by id; returns the first such cell or null.
		/// </summary>
		public InventoryCell InventoryContainsItem(ItemInteractive item) {
			return _inventory.Find(c => c.Item == item);
		}

		public void LoadInventory(IEnumerable<InventoryCellData> data) {
			foreach (InventoryCell cell in _inventory) {
				cell.RemoveItem();
			}
			foreach (InventoryCellData inventoryCellData in data) {
				// A saved Cell value is a zero-based index into the cell list, so pages are added
				// until that index exists.
				while (inventoryCellData.Cell >= _inventory.Count)
					AddGroup();
				_inventory.ElementAt(inventoryCellData.Cell).AddItem(
					Items.Find(itm => itm.Item_Id == inventoryCellData.Item), inventoryCellData.Count, false);
			}
			CheckRoom();
			// The reset runs a frame later to show the inventory and then reapply the offset to
			// the current page count.
			StartCoroutine(InventoryReset());
		}

		public void SaveItems(Dictionary<string, BaseSaveValues> values) {
			foreach (ItemInteractive item in Items) {
				var vals = item.OnSaveItem();
				// Items that return no state are left out, and an existing entry under the same id
				// is overwritten.
				if (vals != null)
					values[item.Item_Id] = vals;
			}
		}

		public void LoadItems(Dictionary<string, BaseSaveValues> values) {
			foreach (ItemInteractive item in Items) {
				BaseSaveValues vals;
				// A missing id leaves vals null, and that null is still passed to OnLoadItem.
				values.TryGetValue(item.Item_Id, out vals);
				item.OnLoadItem(vals);
			}
		}

		public void ManipulateInventory(InventoryAction inventoryAction, bool immediately = false) {
			switch (inventoryAction) {
				case InventoryAction.Hide:
					if (immediately)
						_inventoryAnimator.Play("Inventory_Hidden");
					else
						_inventoryAnimator.SetTrigger(InventoryHideTrigger);
					break;
				case InventoryAction.Show:
					if (immediately)
						_inventoryAnimator.Play(InventoryShowTrigger);
					else
						_inventoryAnimator.SetTrigger(InventoryShowTrigger);
					break;
				case InventoryAction.Clear:
					// Loading an empty list empties every cell but keeps the pages.
					LoadInventory(new InventoryCellData[0]);
					break;
			}
		}

		public void SetVisibility(bool value) {
			_inventoryCanvasGroup.alpha = value ? 1 : 0;
		}

		/// <summary>
		/// The last page left is never removed. Removing shifts later pages down, so cells are
		/// renumbered, group indices above i are decremented and the page now at i is checked next.
		/// The view steps back one page, and ChangeOffset wraps that to the last page if it goes
		/// below zero.
		/// </summary>
		public void RemoveEmptyGroups() {
			if (_cellGroups.Count <= 1) return;
			// The second condition stops removal once a single page is left.
			for (int i = 0; i < _cellGroups.Count && _cellGroups.Count > 1; i++) {
				var cellsInGroup = _inventory.Where(inventoryCell => inventoryCell.CellGroup == i).ToList();
				// A page counts as empty only when none of its cells holds an item.
				var empty = cellsInGroup.Aggregate(true, (current, inventoryCell) => current && inventoryCell.Item == null);
				if (empty) {
					var group = _cellGroups[i];
					_cellGroups.Remove(group);
					foreach (InventoryCell cell in cellsInGroup) {
						_inventory.Remove(cell);
					}
					for (int j = 0; j < _inventory.Count; j++) {
						_inventory[j].CellNumber = j + 1;
						if (_inventory[j].CellGroup > i) _inventory[j].CellGroup--;
					}
					ChangeOffset(_offset - _visibleCellsCount);
					Destroy(group.gameObject);
					// Steps back so the next page, now shifted to index i, is checked too.
					i--;
				}
			}
			_arrows.SetActive(_cellGroups.Count > 1);
		}

		public void SetVibrating(bool val) {
			foreach (InventoryCell cell in _inventory) {
				// Only cells holding items that OccultPyramid treats as occult are switched.
				if (cell.Item != null && OccultPyramid.IsOccultItem(cell.Item)) {
					cell.SetVibrating(val);
				}
			}
		}

		private void CheckRoom() {
			if (_inventory.All(cell => cell.Item != null)) {
				AddGroup();
			}
		}

		private IEnumerator<object> InventoryReset() {
			ManipulateInventory(InventoryAction.Show);
			yield return null;
			// Clears the show trigger so it does not fire again later.
			_inventoryAnimator.ResetTrigger(InventoryShowTrigger);
			ChangeOffset(_offset);
		}

		private void ChangeOffset(int offset, Action onFinish = null) {
			// Example with 4 cells per page and 3 pages: offset 12 gives page 3, which does not
			// exist, so it wraps to 0; offset -4 wraps to (3 - 1) * 4 = 8, the last page.
			var shouldBe = offset / _visibleCellsCount;
			if (_cellGroups.Count <= shouldBe) {
				offset = shouldBe = 0;
			} else if (offset < 0) {
				offset = (_cellGroups.Count - 1) * _visibleCellsCount;
				shouldBe = offset / _visibleCellsCount;
			}
			_offset = offset;
			// The chosen page is moved onto the template root's position, so whichever page is
			// shown sits in the same place.
			_cellGroups[shouldBe].GetComponent<RectTransform>().anchoredPosition =
				_cellsRoot.GetComponent<RectTransform>().anchoredPosition;
			for (int i = 0; i < _cellGroups.Count; i++) {
				_cellGroups[i].gameObject.SetActive(i == shouldBe);
			}
			// Runs at once, after the page switch, not after any animation.
			if (onFinish != null) onFinish();
		}

		private bool CellVisible(int cellnum) {
			// Takes a one-based cell number: with offset 4 and 4 cells per page, cells 5 to 8 are
			// visible.
			return cellnum > _offset && cellnum <= _offset + _visibleCellsCount;
		}

		private void Awake() {
			Instance = this;
			_arrows.SetActive(false);
			// Expects a scene object tagged Inventory with an Animator and a CanvasGroup.
			_inventoryAnimator = GameObject.FindWithTag(InventoryName).GetComponent<Animator>();
			_inventoryCanvasGroup = _inventoryAnimator.GetComponent<CanvasGroup>();
			AddGroup();
			StartCoroutine(WaitForSavesInit());
		}

		private void AddGroup() {
			var baseRect = _cellsRoot.GetComponent<RectTransform>();
			var basePos = baseRect.anchoredPosition;
			// _cellsRoot is used as a template and position reference; only its clones are pages.
			Transform root_cells = Instantiate(_cellsRoot);
			var groupCount = _cellGroups.Count;
			_cellGroups.Add(root_cells);
			root_cells.SetParent(_cellsRoot.parent);
			root_cells.localPosition = new Vector2(basePos.x + groupCount * _visibleCellsCount * _cellsWidth,
				basePos.y);
			root_cells.localScale = Vector3.one;

			for (int i = 0; i < _visibleCellsCount; i++) {
				// Numbers run on across pages: with 4 cells per page, page 2 slot 1 gets index 9,
				// so cell number 10.
				int ind = groupCount * _visibleCellsCount + i;
				var obj = Instantiate(_cellObject);
				obj.transform.SetParent(root_cells);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = new Vector3(i * _cellsWidth, 0);
				var cell = obj.GetComponentInChildren<InventoryCell>();
				cell.Init(ind + 1, groupCount, _cellPosAnimCurve, _cellScaleAnimCurve);
				_inventory.Add(cell);
			}
			_arrows.SetActive(_cellGroups.Count > 1);
		}

		private IEnumerator<object> WaitForSavesInit() {
			// Polls every frame until the save system and its autosave exist.
			while (SaveSystem.Instance == null || SaveSystem.Instance.Autosave == null) {
				yield return null;
			}
			LoadInventory(SaveSystem.Instance.Autosave.Inventory);
		}

		private void Update() {
			// Arrows are active only with more than one page, so wheel scrolling needs that too.
			if (_arrows.activeSelf && !InterfaceManager.Instance.EventInProgress) {
				if ((DateTime.Now - _lastScrollTime).TotalMilliseconds > _mouseWheelScrollDelayMilliseconds) {
					if (!_inventory.Any(cell => cell.AnimationInProgress)) {
						var value = Input.GetAxis("Mouse ScrollWheel");
						// Small wheel values under 0.01 either way are ignored; scrolling up turns
						// to the next page.
						if (value > 0.01f) {
							ArrowClicked(true);
							SoundDispatcher.Instance.PlaySound("Inventory_Scroll");
							_lastScrollTime = DateTime.Now;
						} else if (value < -0.01f) {
							ArrowClicked(false);
							SoundDispatcher.Instance.PlaySound("Inventory_Scroll");
							_lastScrollTime = DateTime.Now;
						}
					}
				}
			}
		}
	}
}
