/*
 * Door item whose sprite, name and description depend on whether a saved game exists. On Start it
 * reads the latest save and loads its inventory into InventoryData. If that save has at least one
 * scene, the door shows the open sprite and uses the save's date as its description; otherwise it
 * shows the closed sprite. ItemName returns the localised id that matches the chosen state.
 */
using UnityEngine;

namespace LostInBardo
{
    public class LoadingDoorItem : BaseItem
    {
        public enum LoadingDoorState
        {
            DoorUnknown,
            DoorOpen,
            DoorClose
        }

        [SerializeField] private Sprite _openDoorSprite;
        [SerializeField] private Sprite _closeDoorSprite;
        [SerializeField] private string _doorNameOpenId;
        [SerializeField] private string _doorNameCloseId;

        private EnterTheDoor _enterTheDoor;
        private string _description;
        private SaveFile _latestSave;

        /// <summary>
        /// Holds DoorUnknown, the enum's default, until Start picks open or closed.
        /// </summary>
        private LoadingDoorState State { get; set; }

        private void Start()
        {
            _enterTheDoor = GetComponent<EnterTheDoor>();
            _latestSave = SaveSystem.Instance.LatestSave;

            if (_latestSave != null)
            {
                // The inventory is restored even when the save has no scenes, in which case the
                // door still shows as closed.
                InventoryData.Instance.LoadInventory(_latestSave.Inventory);
            }

            var ren = GetComponent<SpriteRenderer>();

            if (_latestSave != null && _latestSave.Scenes.Count > 0)
            {
                ren.sprite = _openDoorSprite;
                State = LoadingDoorState.DoorOpen;
                _description = _latestSave.Date.ToString();
            }
            else
            {
                ren.sprite = _closeDoorSprite;
                State = LoadingDoorState.DoorClose;
            }
        }

        public override string ItemName
        {
            get {
                switch (State)
                {
                    case LoadingDoorState.DoorClose:
                        return Localisation.GetString(_doorNameCloseId);

                    case LoadingDoorState.DoorOpen:
                        return Localisation.GetString(_doorNameOpenId);
                }
                // Before Start runs, the state is DoorUnknown and the name is empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// Stays null while the door is closed, because only the open branch sets it.
        /// </summary>
        public override string ItemDescription { get { return _description; } }
    }
}
