/*
 * Controls a character that starts hidden and is revealed by an empty-handed interaction.
 * Revealing plays a welcome scenario, then picks the scenario state to run, preferring a
 * conditional state over the stored next state. ExecuteState applies the state's variables and
 * stores its scenario data in _currentScenarioData. Update runs that stored scenario only once
 * animator layer 0 is in the Dialog state, then fires Exit and clears it. Update also watches for
 * the HIDE_NPC state to hide the character again. The IsHidden setter keeps the description
 * override tag in step with visibility.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
	public class DialogItem : StateItemTalking
    {
        [SerializeField]
        private Color _dialogItemTextColor;
        [SerializeField]
        private Vector2 _dialogItemOffset;

        private ScenarioData _currentScenarioData;
        private Animator _animator;
        private BoxWithStrings _strings;
        /// <summary>
        /// Writing this field directly skips the description-tag update that the IsHidden setter
        /// performs.
        /// </summary>
        public bool _isHiden = true;

        public override Color TextColor { get { return _dialogItemTextColor; } }
        public override Vector2 Offset { get { return _dialogItemOffset; } }

        public bool IsHidden { 
            get
            {
                return _isHiden;
            }
            set
            {
                // The setter acts only on a real change, so assigning the current value again does
                // not request another description string id.
                if (value != IsHidden)
                {
                    _isHiden = value;
                    if(_isHiden)
                    {
                        ItemDescriptionOverrideTag = null;
                    } 
                    else
                    {
                        ItemDescriptionOverrideTag = _strings.GetNextStringId("Duckworth_Discription");
                    }
                }
            } 
        }

        public override string ItemName
        {
            get
            {
                // While hidden, the base item name is shown; once revealed, the name comes from
                // the attached string box.
                return IsHidden ? base.ItemName : _strings.GetNextString("Duckworth_Name");
            }
        }

        public void Awake()
        {
            _animator = GetComponent<Animator>();
            _strings = GetComponent<BoxWithStrings>();

            // With no NextState configured, the first scenario state becomes the starting point.
            // Otherwise NextState is copied, which can be null. This runs before base.Awake.
            if (Data.NextState == null && Data.ScenarioStates.Any())
            {
                Data.RuntimeNextState = Data.ScenarioStates.First();
            }
            else
            {
                Data.RuntimeNextState = Data.NextState;
            }

            base.Awake();
        }

        public void Update()
        {
            // The InProgress check stops the stored scenario from being restarted on every frame
            // spent in Dialog. Its completion callback clears the queue and swaps the Start
            // trigger for Exit.
            if(_animator.GetCurrentAnimatorStateInfo(0).IsName("Dialog"))
            {
                if(_currentScenarioData != null && !_currentScenarioData.InProgress)
                {
                    _currentScenarioData.Execute(
                            () =>
                            {
                                _currentScenarioData = null;
                                _animator.ResetTrigger("Start");
                                _animator.SetTrigger("Exit");
                            }
                        );
                }
            }
            else if(!IsHidden)
            {
                // Assigning through the setter means the description override tag is cleared once
                // the animator reaches HIDE_NPC.
                IsHidden = _animator.GetCurrentAnimatorStateInfo(0).IsName("HIDE_NPC");
            }
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            if (IsHidden)
            {
                // A hidden character given an item ends the interaction without revealing itself
                // or playing the welcome scenario.
                if(inHandItem != null)
                {
                    OnFinishInteract(null, false);

                    return;
                }

                IsHidden = false;
                ScenarioExecuteHelper.ExecuteNullableScenario(Data.WelcomeScenario, OnWelcomeFinish);
            }
            else
            {
                OnFinishInteract(inHandItem, false);
            }
        }

        private void OnWelcomeFinish()
        {
             // Example: if the stored next state has a matching conditional state, that state
             // becomes CurrentState; if the lookup returns null, the stored state is used.
             ScenarioState niceState = Data.ResolveConditionalState(Data.RuntimeNextState);

             Data.CurrentState = niceState ?? Data.RuntimeNextState;

             // A cancelling state hides the character again and runs its scenario immediately,
             // without waiting for the Dialog animation. It may also advance the next state. The
             // Start trigger is never set in this case.
             if (Data.CurrentState.CancelInteraction)
			 {
			     IsHidden = true;

			     if (Data.CurrentState.ScenarioData != null)
			     {
			         Data.CurrentState.ScenarioData.Execute();
			     }

			     if(Data.CurrentState.SetNextState)
			     {
			     	Data.SetNextState(Data.CurrentState.SetNextStateTo);
			     }

			     return;
			 }

            // Exit is reset first so an Exit trigger left over from the previous dialog's
            // completion callback cannot fire alongside Start.
            _animator.ResetTrigger("Exit");
            _animator.SetTrigger("Start");

            ExecuteState(Data.CurrentState);
        }

        public override void ExecuteState(ScenarioState state)
        {
            Debug.Log("[Scenario State] Execute " + state.Name);


            StateItemVariables vars = StateItemVariables.Instance;

            // Resolution recurses for as long as a conditional state is found. A redirected
            // state's own variables and next-state change are never applied.
            ScenarioState conditionalState = Data.ResolveConditionalState(state);
            if (conditionalState != null)
            {
                ExecuteState(conditionalState);
                return;
            }

            // VariablesValues is read at the same index as VariablesNames, so it must be at least
            // as long. Every variable slot whose name matches is set, so duplicate names are all
            // updated.
            for (int i = 0; i < state.VariablesNames.Length; ++i)
            {
                for (int j = 0; j < vars.Variables.Length; ++j)
                {
                    if (vars.Variables[j]==state.VariablesNames[i])
                    { 
                        vars.SetValue(j, state.VariablesValues[i]);
                    }
                }
            }

            if (state.SetNextState)
            {
                Data.SetNextState(state.SetNextStateTo);
            }

            // The scenario is only stored here. Update starts it once the animator is in Dialog.
            _currentScenarioData = state.ScenarioData;

            // This trigger is set on the same animator whose Dialog state Update polls before
            // running the stored scenario.
            if(_animator)
            {
                _animator.SetTrigger("DialogStart");
            }
        }
	}
}
