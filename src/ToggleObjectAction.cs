/*
 * Instant, skippable timeline action that activates, deactivates or flips the active state of its
 * actor, its listed weak references and its listed objects. Listed entries equal to the actor are
 * skipped, so the actor is not toggled twice.
 */
namespace LostInBardo
{
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    using Object = UnityEngine.Object;

    public class ToggleObjectAction : EventAction
    {
        [SerializeField]
        private bool _toggle;

        [SerializeField]
        private List<GameObject> _toggledObjects = new List<GameObject>();

        [SerializeField]
        private List<WeakGameObject> _toggledActors = new List<WeakGameObject>();

        [SerializeField]
        private bool _enable = true;

        protected override string TimelineDescription
        {
            get
            {
                if (Actor.IsNull && _toggledActors.Count <= 0)
                {
                    return "Empty toggle action";
                }

                // Custom numeric formats pick a section by sign, so 1 uses the first section and 0
                // the third; e.g. enable true, actor "Door" and two actors give "Enable Door and 2
                // object(s)".
                return string.Format("{0:Enable;;Disable} {1}{3: and ;;''}{2:# object(s);;''}", _enable ? 1 : 0, !Actor.IsNull ? Actor.Name : string.Empty, _toggledActors.Count, !Actor.IsNull && _toggledActors.Count > 0 ? 1 : 0);
            }
        }

        public override float Duration
        {
            get
            {
                return 0f;
            }
        }

        public override bool Skipable
        {
            get
            {
                return true;
            }
        }

        protected override void OnStart(float startTime)
        {
            if (!Actor.IsNull)
            {
                ToggleObject(Actor.GameObject);
            }

            foreach (var toggledObject in _toggledActors.Where(toggledObject => toggledObject.GameObject != Actor.GameObject))
            {
                ToggleObject(toggledObject.GameObject);
            }

            foreach (var toggledObject in _toggledObjects.Where(toggledObject => toggledObject != Actor.GameObject))
            {
                ToggleObject(toggledObject);
            }
        }

        private void ToggleObject(GameObject obj)
        {
            // With _toggle set, _enable is ignored and each object flips; otherwise each object is
            // set to _enable.
            obj.SetActive(_toggle ? !obj.activeSelf : _enable);
        }
    }
}
