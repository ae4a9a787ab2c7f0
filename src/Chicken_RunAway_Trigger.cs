/*
 * Fires the RunAway trigger on the chicken's Animator whenever SetChickenTrigger is called, for
 * example from an event.
 */
using LostInBardo;
using UnityEngine;

namespace LostInBardo
{
    public class Chicken_RunAway_Trigger : MonoBehaviour
    {
        public Animator Chicken;

        public void SetChickenTrigger()
        {
            Chicken.SetTrigger("RunAway");
        }
    }
}
