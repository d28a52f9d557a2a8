/*
 * Plays one of three numbered stage-clear clips through the scene's SoundPlayer, which is found
 * once in Awake. Each Ding method does nothing when no SoundPlayer exists.
 */
using IxveRio.EgoProtocol.Sound;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class ClearStageOuterFill : MonoBehaviour
    {
        private SoundPlayer _soundPlayer;

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        protected void Ding3()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("stageclear_3");
            }
        }

        protected void Ding2()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("stageclear_2");
            }
        }

        protected void Ding1()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("stageclear_1");
            }
        }
    }
}
