/*
 * A pad linked to Other. When the character enters while grounded and the pad is not Exhausted, it
 * is teleported to Other, which is then disabled for 2 seconds so that arriving there does not
 * send it straight back.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class TeleportItem : StageItem
	{
		public TeleportItem Other;
		CharacterAI _character;

		protected override void Start()
		{
			_character = FindObjectOfType<CharacterAI>();
		}

		public void Cooldown()
		{
			Exhausted = true;
			Invoke("Activate", 2f);
		}

		protected override void OnTriggerEnter(Collider collider)
		{
			if(collider.gameObject == _character.gameObject && Exhausted == false && _character.CharacterPhysics.IsGrounded)
			{
				_character.Teleport(this, Other);
				Other.Cooldown();
			}
		}

		void Activate()
		{
			Exhausted = false;
		}
	}
}
