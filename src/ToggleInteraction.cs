/*
 * Instant, skippable timeline action that blocks or unblocks player interaction by adding or
 * removing the shared ScenarioData.InteractionBlocker in the interface's events in progress.
 */
namespace LostInBardo
{
    using UnityEngine;

    public class ToggleInteraction : EventAction
    {
        [SerializeField]
        private bool _enableInteraction;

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
            if (_enableInteraction)
            {
                // Enabling only removes this shared blocker; any other event in progress still
                // blocks interaction.
                InterfaceManager.Instance.RemoveEventInProgress(ScenarioData.InteractionBlocker);
            }
            else
            {
                InterfaceManager.Instance.AddEventInProgress(ScenarioData.InteractionBlocker);
            }
        }
    }
}
