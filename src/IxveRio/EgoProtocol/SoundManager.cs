using UnityEngine;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// Holds no state or behaviour; tile sounds in this code go through SoundPlayer.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Background music track indices for SoundPlayer.PlayBGM; the menu plays the first.
        /// </summary>
        public static class BGM
        {
            public const int none = 0;
        }
    }
}
