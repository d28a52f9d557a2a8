using UnityEngine;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// Holds no state or behaviour; tile sounds in this code go through SoundPlayer.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
    }
}
