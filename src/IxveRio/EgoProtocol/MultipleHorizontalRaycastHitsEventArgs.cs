/*
 * Event data carrying three RaycastHit results labelled feet, body and head; they are set once in
 * the constructor and are read-only from outside.
 */
using System;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class MultipleHorizontalRaycastHitsEventArgs : EventArgs
    {
        public MultipleHorizontalRaycastHitsEventArgs(RaycastHit feetHit, RaycastHit bodyHit, RaycastHit headHit)
        {
            FeetHit = feetHit;
            BodyHit = bodyHit;
            HeadHit = headHit;
        }

        public RaycastHit FeetHit { get; private set; }
        public RaycastHit BodyHit { get; private set; }
        public RaycastHit HeadHit { get; private set; }
    }
}
