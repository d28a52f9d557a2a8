using IxveRio.EgoProtocol.Sound;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class FakeWallItem : MonoBehaviour, IShootable {

		private Animator _animator;
		private SoundPlayer _soundPlayer;

		public bool Destroyed
		{
			get;
			set;
		}

		void Awake()
		{
			// May find no SoundPlayer; hits then stay silent but still clear the wall.
			_soundPlayer = FindObjectOfType<SoundPlayer>();
		}

		// Use this for initialization
		void Start () 
		{
			_animator = GetComponent<Animator>();
		}
		
		//Check if a character bullet hits the wall
		void OnTriggerEnter (Collider collision)
		{
			if (collision.gameObject.tag == "CharacterBullet")
			{
				if(_soundPlayer != null)
				{
					_soundPlayer.PlayClip("door");
				}

				//Set some animation
				_animator.SetTrigger("Clear");

				//Disable the Collider so that we only take damage/die once.
				GetComponent<Collider>().enabled = false;

				// Set only once, since the collider is now off; nothing in this class resets it.
				Destroyed = true;
			}
		}
	}
}
