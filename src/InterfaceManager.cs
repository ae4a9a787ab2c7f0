using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
	/// <summary>
	/// Singleton of the game's interface, on the LevelManager. Holds the input lock, the item in
	/// hand and the overlays (main menu, feedback form, poster, book), and turns the player's own
	/// clicks into walking: items, doors and inventory cells handle their clicks themselves, and
	/// what is left over is the floor.
	/// </summary>
	public class InterfaceManager : MonoBehaviour {
		private const string TakeMaxBox = "TakeMax";
		private const string InventoryIsFullBox = "InventoryIsFull";
		private const string ReceiptDoneTrigger = "Receipt_Done";

		[SerializeField] private MainMenuView _mainMenu;
		[SerializeField] private GameObject _feedback;
		[SerializeField] private Transform _popupsRoot;
		[SerializeField] private FadeInOut _fade;
		[SerializeField] private Camera _uiCamera;
		[SerializeField] private Image _draggedObjectImage;
		[SerializeField] private Animator _receiptDoneAnimator;

		public static InterfaceManager Instance;

		/// <summary>
		/// Whether the stack in hand was last dropped or swapped into a cell rather than picked up.
		/// </summary>
		public bool wasDragged;

		/// <summary>
		/// Keys of the events that lock input. A key added twice must be removed twice.
		/// </summary>
		private readonly List<object> _eventsInProgress = new List<object>();
		private GameObject _poster;
		private GameObject _book;
		private ItemBookController _bookController;
		/// <summary>
		/// Set by the first DoTrySkipEvent of a frame, which only click handlers call, and cleared
		/// in LateUpdate: the click is taken, and every handler of it gets the same answer.
		/// </summary>
		private bool _clickTaken;
		private bool _skipped;

		/// <summary>
		/// The item under the mouse this frame. BaseItem sets it on hover and LateUpdate clears it,
		/// so an item hidden under the mouse does not stay here.
		/// </summary>
		public BaseItem MouseOverItem { get; set; }
		public ItemInteractive CurrentlyDragged { get; private set; }
		public int CurrentlyDraggedCount { get; private set; }
		public Image DraggedObjectImage { get { return _draggedObjectImage; } }
		public FadeInOut Fade { get { return _fade; } }
		public Camera UiCamera { get { return _uiCamera; } }
		public OccultPoster LastOccultPoster { get; private set; }
		public bool AnyPostersVisible { get { return _poster != null; } }
		public bool MainMenu { get { return _mainMenu.gameObject.activeSelf; } }
		public bool EventInProgress { get { return _eventsInProgress.Count > 0; } }
		public bool IsBusy { get { return EventInProgress || OverlayShown; } }

		private bool OverlayShown {
			get { return MainMenu || AnyPostersVisible || _book != null || _feedback.activeSelf; }
		}

		public void AddEventInProgress(object key) {
			_eventsInProgress.Add(key);
		}

		public void RemoveEventInProgress(object key) {
			_eventsInProgress.Remove(key);
		}

		/// <summary>
		/// Skips the running scenarios' skippable steps or, when there are none, the phrase shown.
		/// Returns true for every handler of a click that skipped, so that click is used up.
		/// </summary>
		public bool DoTrySkipEvent() {
			if (!_clickTaken) {
				_clickTaken = true;
				_skipped = ScenarioData.TrySkip() || TextBubbleManager.Instance.TrySkip();
			}
			return _skipped;
		}

		/// <summary>
		/// Replaces what is in hand. fromCell is where the stack was picked up; the hand's image
		/// starts there.
		/// </summary>
		public void AddItemInHand(ItemInteractive item, int count = 1, InventoryCell fromCell = null) {
			CurrentlyDragged = item;
			CurrentlyDraggedCount = count;
			_draggedObjectImage.sprite = item.InventoryItemSprite;
			_draggedObjectImage.material = OccultPyramid.UpdateItemMaterial(item);
			if (fromCell != null)
				_draggedObjectImage.transform.position = fromCell.Image.transform.position;
			_draggedObjectImage.gameObject.SetActive(true);
		}

		/// <summary>
		/// With all false one of the stack is used up and the rest stays in hand.
		/// </summary>
		public void RemoveItemFromHand(bool all = true) {
			if (!all && CurrentlyDraggedCount > 1) {
				CurrentlyDraggedCount--;
				return;
			}
			CurrentlyDragged = null;
			CurrentlyDraggedCount = 0;
			_draggedObjectImage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Takes one of a scene item into the inventory. A countable item with none left is hidden,
		/// as ItemInteractive.OnEnable does.
		/// </summary>
		public void MoveToInventory(ItemInteractive item) {
			switch (InventoryData.Instance.PutItemToInventory(item.Item_Id, true)) {
				case PutToInventoryResult.Success:
					item.HowMany--;
					if (!item.IsUncountable && item.HowMany <= 0)
						item.gameObject.SetActive(false);
					break;
				case PutToInventoryResult.ItemMax:
					SayTakeMax(item);
					break;
				case PutToInventoryResult.InventoryFull:
					SayInventoryIsFull();
					break;
			}
		}

		public void SayTakeMax(ItemInteractive item) {
			Say(TakeMaxBox);
		}

		public void SayInventoryIsFull() {
			Say(InventoryIsFullBox);
		}

		public void AnimateReceiptDone() {
			_receiptDoneAnimator.transform.position = _uiCamera.ScreenToWorldPoint(Input.mousePosition);
			_receiptDoneAnimator.SetTrigger(ReceiptDoneTrigger);
		}

		/// <summary>
		/// Time stands still while the menu is shown.
		/// </summary>
		public void ToggleMainMenu() {
			_mainMenu.gameObject.SetActive(!MainMenu);
			Time.timeScale = MainMenu ? 0f : 1f;
		}

		public void ToggleFeedback(bool value) {
			_feedback.SetActive(value);
		}

		/// <summary>
		/// Shows a copy of poster, which may be a prefab, over the game; false closes the one shown.
		/// </summary>
		public void TogglePoster(bool value, GameObject poster) {
			if (_poster != null)
				Destroy(_poster);
			_poster = value ? ShowPopup(poster) : null;
			if (value)
				LastOccultPoster = _poster.GetComponentInChildren<OccultPoster>();
		}

		/// <summary>
		/// Shows a copy of book, which may be a prefab; while it is open, clicks turn its pages.
		/// </summary>
		public void ToggleBook(bool value, GameObject book) {
			if (_book != null)
				Destroy(_book);
			_book = value ? ShowPopup(book) : null;
			_bookController = value ? _book.GetComponentInChildren<ItemBookController>() : null;
		}

		private GameObject ShowPopup(GameObject original) {
			var popup = Instantiate(original);
			popup.transform.SetParent(_popupsRoot, false);
			popup.SetActive(true);
			return popup;
		}

		private void Say(string boxId) {
			TextBubbleManager.Instance.ShowMainCharacterPhrase(GetComponent<BoxWithStrings>().GetNextString(boxId));
		}

		private void Awake() {
			Instance = this;
		}

		private void Update() {
			if (CurrentlyDragged != null) {
				var position = _uiCamera.ScreenToWorldPoint(Input.mousePosition);
				_draggedObjectImage.transform.position = new Vector3(position.x, position.y, 0f);
			}

			if (Input.GetKeyDown(KeyCode.Escape))
				OnEscape();
			else if (Input.GetMouseButtonDown(0))
				OnLeftClick();
			else if (Input.GetMouseButtonDown(1))
				OnRightClick();
		}

		private void LateUpdate() {
			MouseOverItem = null;
			_clickTaken = false;
			_skipped = false;
		}

		/// <summary>
		/// Escape closes the open poster, book or feedback form, and otherwise toggles the menu.
		/// </summary>
		private void OnEscape() {
			if (AnyPostersVisible)
				TogglePoster(false, null);
			else if (_book != null)
				ToggleBook(false, null);
			else if (_feedback.activeSelf)
				ToggleFeedback(false);
			else
				ToggleMainMenu();
		}

		/// <summary>
		/// Items, doors, cells and arrows took their click already in their mouse handlers. A door also
		/// gets walked to, and opens on arrival; a click on the floor skips or walks there.
		/// </summary>
		private void OnLeftClick() {
			if (_book != null) {
				// The opening click itself is not a page click: IsActive waits a moment.
				if (_bookController.IsActive)
					_bookController.BookClicked(_uiCamera.ScreenToWorldPoint(Input.mousePosition));
				return;
			}
			if (OverlayShown)
				return;
			if (MouseOverItem != null && MouseOverItem.Item_Interactive_Enter && !IsBusy && !_skipped) {
				var door = MouseOverItem.GetComponent<EnterTheDoor>();
				if (door != null) {
					PlayerController.Instance.TargetDoor = door;
					PlayerController.Instance.TargetPos = door.transform.position;
				}
			}
			if (_clickTaken || MouseOverItem != null || InventoryData.Instance.OverInventoryCell || InventoryData.Instance.OverArrow)
				return;

			// Input locked by an event still lets a click on the floor skip it.
			if (DoTrySkipEvent() || IsBusy)
				return;
			PlayerController.Instance.TargetDoor = null;
			PlayerController.Instance.TargetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		private void OnRightClick() {
			if (OverlayShown || _clickTaken || InventoryData.Instance.OverInventoryCell)
				return;
			if (DoTrySkipEvent() || MouseOverItem == null)
				return;
			MouseOverItem.Examine();
		}
	}
}
