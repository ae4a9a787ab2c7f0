/*
 * Switches the player's outfit to the keyword configured in the inspector, as an instant,
 * skippable timeline event.
 */
using UnityEngine;

namespace LostInBardo {
    public class ChangeOutfit : EventAction {
        [SerializeField]
        private string _outfitKeyword;

        public override float Duration { get { return 0; } }
        public override bool Skipable { get { return true; } }


        protected override void OnStart(float startTime) {
            PlayerController.Instance.ChangeOutfit(_outfitKeyword);
        }

        protected override string TimelineDescription {
            get {
                return "Change outfit to " + _outfitKeyword;
            }
        }
    }
}
