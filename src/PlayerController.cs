/*
 * Provides the player character as a static singleton that starts hidden. Outfits are swapped by
 * matching a keyword in Keywords and using the controller at the same index in Animators. When
 * movement ends with a TargetDoor set, that door teleports the player.
 */
using UnityEngine;

namespace LostInBardo
{
	public class PlayerController : AnimatedCharacter
	{
		[SpaceAttribute]
		public GameObject player;

		/// <summary>
		/// Keywords and Animators are parallel arrays. Awake reads Keywords[0], so at least one
		/// keyword is required.
		/// </summary>
		public string[] Keywords = new string[0];
		public RuntimeAnimatorController[] Animators = new RuntimeAnimatorController[0];
		public Transform BubbleLocator;

		public EnterTheDoor TargetDoor;

		public string LastOutfit { get; private set; }

		public static PlayerController Instance;

		protected override void Awake()
		{
			// Instance is assigned before base.Awake, and each later Awake replaces it.
			Instance = this;
			base.Awake();
			SetActive(false);
			LastOutfit = Keywords[0];
		}

		protected override void OnDestinationReached()
		{
			base.OnDestinationReached();
			if (TargetDoor == null)
			{
				return;
			}

			// TargetDoor is cleared before Teleport, so an arrival triggered by the teleport does
			// not use the same door again.
			var door = TargetDoor;
			TargetDoor = null;
			door.Teleport();
		}

		public void ChangeOutfit(string keyword)
		{
			for (int i = 0; i < Keywords.Length; i++)
			{
				if (Keywords[i] == keyword)
				{
					this.Animator.runtimeAnimatorController = Animators[i];
					LastOutfit = keyword;
				}
			}
		}

		public void SetActive(bool value)
		{
			player.SetActive(value);
		}

		public override Transform GetBubbleLocator()
		{
			return BubbleLocator;
		}
	}
}
