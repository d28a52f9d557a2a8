/*
 * Event data wrapping one RaycastHit, set in the constructor and read-only afterwards.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class RaycastHitEventArgs : EventArgs
    {
        public RaycastHitEventArgs(RaycastHit hit)
        {
            Hit = hit;
        }

        public RaycastHit Hit { get; private set; }
    }
}
