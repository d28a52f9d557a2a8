/*
 * A trigger pickup. When a CharacterAI collider enters and the item is not Exhausted, it raises
 * OnCollectedItem, marks itself Exhausted and may play its Clear animation. Leaving the trigger
 * re-arms it when DeactivateAfterCollision is set.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class StageItem : MonoBehaviour
	{
		public delegate void Handler(StageItem sender);
		public event Handler OnCollectedItem;

		public ItemType Type;
		public bool Exhausted;
		public bool ClearOnCollected;
		public bool DeactivateColliderAfterCollision;
		public bool DeactivateAfterCollision;
		public Animator Animator { get; set; }

		protected virtual void Start()
		{
			Animator = GetComponent<Animator>();
		}

		public virtual void Clear()
		{
			// Relies on Start having stored the Animator.
			Animator.SetTrigger("Clear");
			if(DeactivateColliderAfterCollision)
			{
				GetComponent<Collider>().enabled = false;
			}
		}

		protected virtual void OnTriggerEnter(Collider collider)
		{
			var character = collider.GetComponent<CharacterAI>();
			if(!Exhausted && character != null)
			{
				if(OnCollectedItem != null)
				{
					// Exhausted is set only when a listener exists, so an item with no subscriber
					// stays armed.
					OnCollectedItem(this);
					Exhausted = true;
				}
				if(ClearOnCollected)
				{
					Clear();
				}
			}
		}

		protected void OnTriggerExit(Collider collider)
		{
			if(DeactivateAfterCollision)
			{
				// Despite the flag's name, leaving the trigger re-arms the item by clearing
				// Exhausted.
				Exhausted = false;
			}
		}

		/// <summary>
		/// Lets subclasses raise a collection without a trigger entry, with the same Exhausted
		/// guard.
		/// </summary>
		protected void NotifyCollected()
		{
			if(!Exhausted && OnCollectedItem != null)
			{
				OnCollectedItem(this);
				Exhausted = true;
			}
		}
	}
}
