/*
 * A grid cell with Row, Column, flags and a TileAction. MoveTo starts a timed straight glide to a
 * target, and FixedUpdate advances it through MoveFraction until the tile snaps into place. At
 * that point the collider is reset and OnTargetReached is raised. Row and Column are plain fields
 * that other code updates.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(MeshCollider))]
	public class Tile : MonoBehaviour
	{
		public delegate void Handler(Tile sender);
		public event Handler OnTargetReached;
		public TileContent[] TileContents;
		public bool StartTile = false;
		public bool EndTile = false;
		public bool BlankTile = false;
		public bool Movable = true;

		public TileAction ActionType;

		public float MoveTime = 0.1f;

		public int Row;
		public int Column;

		public BoxCollider BoxCollider { get; set; }

		public Vector3 TargetPosition
		{
			get
			{
				return _targetPosition;
			}
		}

		public Vector3 PreviousPosition
		{
			get
			{
				return _startingPosition;
			}
		}

		public Vector3 CurrentPosition
		{
			get
			{
				return transform.position;
			}
		}
		/// <summary>
		/// The glide's end point, also exposed as TargetPosition.
		/// </summary>
		Vector3 _targetPosition;
		Vector3 _startingPosition;
		public bool IsMoving { get; private set; }
		float _distance;
		float _startTime;
		float _speed;
		/// <summary>
		/// A call made while the tile is already moving is ignored. Speed is distance over
		/// MoveTime, so the fraction works out to elapsed time over MoveTime. A distance of 8 with
		/// MoveTime 0.1 gives speed 80, and after 0.05 s the tile is halfway.
		/// </summary>
		public void MoveTo(Vector3 position)
		{
			if(!IsMoving)
			{
				BoxCollider.enabled = true;
				// The collider centre is local, so it is set to the offset to the target;
				// MoveFraction keeps it on the target as the tile moves.
				BoxCollider.center = position - transform.position;
				_targetPosition = position;
				_startingPosition = transform.position;
				_startTime = Time.time;
				_distance = Vector3.Distance(_startingPosition, _targetPosition);
				// A zero distance gives speed 0, but MoveFraction then snaps at once and never
				// divides.
				_speed = _distance / MoveTime;
				IsMoving = true;
			}
		}

		void Awake()
		{
			BoxCollider = GetComponent<BoxCollider>();
		}

		public void DeactivateContent()
		{
			// Moves the tile to layer 0 and hides every child object.
			gameObject.layer = 0;
			for(var i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		public bool IsInside(Vector2 position)
		{
			// Tests a square 8 units wide around the tile's centre. A tile at x=10 accepts x from
			// 6 to 14.
			return position.x >= transform.position.x - 4 && position.x <= transform.position.x + 4 &&
				position.y >= transform.position.y - 4 && position.y <= transform.position.y + 4;
		}

		void NotifyTargetReached()
		{
			if(OnTargetReached != null)
			{
				OnTargetReached(this);
			}
		}

		void MoveFraction()
		{
			var distCovered = Vector3.Distance(transform.position, _targetPosition);
			// The tile glides until it is within 0.1 units of the target and then snaps. Lerp
			// clamps any fraction above 1.
			if(distCovered > 0.1f)
			{
				var coveredTime = (Time.time - _startTime) * _speed;
				float fraction = coveredTime / _distance;

				transform.position = Vector3.Lerp(_startingPosition, _targetPosition, fraction);
				BoxCollider.center = _targetPosition - transform.position;
			}
			else
			{
				transform.position = _targetPosition;
				BoxCollider.center = Vector3.zero;
				// A non-blank tile disables its collider at rest, while a blank tile keeps it
				// enabled.
				if(!BlankTile)
				{
					BoxCollider.enabled = false;
				}
				NotifyTargetReached();
				// IsMoving clears after the notice, so a listener that calls MoveTo from inside
				// the notice is ignored.
				IsMoving = false;
			}
		}

		void FixedUpdate()
		{
			if(IsMoving)
			{
				MoveFraction();
			}
		}

		/// <summary>
		/// One serialized entry of an item type and its count in TileContents.
		/// </summary>
		[Serializable]
		public class TileContent
		{
			public ItemType Type;
			public int Count;
		}
	}
}
