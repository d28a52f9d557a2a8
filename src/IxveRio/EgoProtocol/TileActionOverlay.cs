/*
 * Component with an empty Start, adding no behaviour to its object.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class TileActionOverlay : MonoBehaviour
	{
		void Start()
		{
		}
	}
}
