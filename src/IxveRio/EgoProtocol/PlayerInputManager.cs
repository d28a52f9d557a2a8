/*
 * Turns screen touches into world-space tap and drag events while Enabled is true. A touch that
 * begins stores its start point and raises a tap at once. A touch that ends is measured against
 * that stored start and classed as up, down, left or right. One pair of start and end fields
 * serves every touch in the loop.
 */
using System;
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class PlayerInputManager : MonoBehaviour
	{
		/// <summary>
		/// Holds the world point of the most recent Began touch, which any later Ended touch is
		/// measured from.
		/// </summary>
		Vector3 _touchStart = Vector3.zero;
		Vector3 _touchEnd = Vector3.zero;

		public event EventHandler<TouchEventArgs> OnTap;
		public event EventHandler<TouchEventArgs> OnDragUp;
		public event EventHandler<TouchEventArgs> OnDragDown;
		public event EventHandler<TouchEventArgs> OnDragLeft;
		public event EventHandler<TouchEventArgs> OnDragRight;

		public bool Enabled { get; set; }

		void Update()
		{
			if(!Enabled)
			{
				return;
			}
			if(Input.touches.Count() > 0)
			{
				for(var i = 0; i < Input.touchCount; i++)
				{
					var touch = Input.GetTouch(i);
					if(touch.phase == TouchPhase.Began)
					{
						// Converts the touch to world units, so the distance limits below are in
						// world units and not pixels.
						_touchStart = Camera.main.ScreenToWorldPoint(touch.position);
						NotifyTap();
					}
					if(touch.phase == TouchPhase.Ended)
					{
						_touchEnd = Camera.main.ScreenToWorldPoint(touch.position);
						// A drag shorter than 1 world unit raises nothing, but the tap sent on
						// Began has already fired.
						if(Vector3.Distance(_touchStart, _touchEnd) > 1)
						{
							// The vertical test runs first. Start (0,0) and end (2,5) gives dx 2,
							// which is below 4, so it counts as up. End (3,3) also counts as up
							// because dx is 3. A diagonal with both offsets at 4 or more raises no
							// drag.
							if(Mathf.Abs(_touchStart.x - _touchEnd.x) < 4)
							{
								if(_touchEnd.y > _touchStart.y)
								{
									NotifyDragUp();
								}
								else
								{
									NotifyDragDown();
								}
							}
							else if(Mathf.Abs(_touchStart.y - _touchEnd.y) < 4)
							{
								if(_touchEnd.x > _touchStart.x)
								{
									NotifyDragRight();
								}
								else
								{
									NotifyDragLeft();
								}
							}

						}
					}
				}
			}
		}

		void NotifyDragLeft()
		{
			if(OnDragLeft != null)
			{
				OnDragLeft(this, new TouchEventArgs(_touchStart, _touchEnd));
			}
		}

		void NotifyDragRight()
		{
			if(OnDragRight != null)
			{
				OnDragRight(this, new TouchEventArgs(_touchStart, _touchEnd));
			}
		}

		void NotifyDragUp()
		{
			if(OnDragUp != null)
			{
				OnDragUp(this, new TouchEventArgs(_touchStart, _touchEnd));
			}
		}

		void NotifyDragDown()
		{
			if(OnDragDown != null)
			{
				OnDragDown(this, new TouchEventArgs(_touchStart, _touchEnd));
			}
		}

		void NotifyTap()
		{
			if(OnTap != null)
			{
				// A tap passes the start point as both positions, so handlers can read either
				// property.
				OnTap(this, new TouchEventArgs(_touchStart, _touchStart));
			}
		}
	}

	/// <summary>
	/// An immutable pair of world positions, the start and end of one touch, given to the tap and
	/// drag handlers.
	/// </summary>
	public class TouchEventArgs : EventArgs
	{
		public TouchEventArgs(Vector3 touchStart, Vector3 touchEnd)
		{
			TouchStartPosition = touchStart;
			TouchEndPosition = touchEnd;
		}

		public Vector3 TouchStartPosition
		{
			get; private set;
		}

		public Vector3 TouchEndPosition
		{
			get; private set;
		}
	}

}
