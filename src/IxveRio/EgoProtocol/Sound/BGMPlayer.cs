/*
 * Plays background music from a fixed list of clips through an AudioSource that Start adds to this
 * GameObject, and keeps the object alive across scene loads. Muting exists only as the source's
 * volume, which starts from the Music preference.
 */
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol.Sound
{
    public class BGMPlayer : MonoBehaviour
    {
        public AudioClip[] MusicTracks;
        public int CurrentTrack { get; private set; }

        /// <summary>
        /// Any volume at or below zero reads as muted. Setting the property forces the volume to
        /// exactly 0 or 1, replacing any other level.
        /// </summary>
        public bool Muted
        {
            get { return this._audioSource.volume <= 0; }
            set { this._audioSource.volume = value ? 0 : 1; }
        }

        private AudioSource _audioSource;

        /// <summary>
        /// Muted, IsPlaying, Play and Stop all use _audioSource, so Start must run before any of
        /// them.
        /// </summary>
        private void Start()
        {
            DontDestroyOnLoad(this);
            this._audioSource = gameObject.AddComponent<AudioSource>();
            this.Muted = !bool.Parse(PlayerPrefs.GetString("Music"));
        }

        public bool IsPlaying { get { return this._audioSource.isPlaying; } }

        /// <summary>
        /// Play the track indexed by trackIndex
        /// </summary>
        public void Play(int trackIndex)
        {
            // Indexes are clamped: with five tracks, Play(7) plays track 4 and Play(-1) plays
            // track 0. CurrentTrack records the clamped value, and MusicTracks needs at least one
            // clip.
            trackIndex = Mathf.Clamp(trackIndex, 0, this.MusicTracks.Count() - 1);

            this._audioSource.clip = this.MusicTracks[trackIndex];
            this._audioSource.Play();
            this.CurrentTrack = trackIndex;
        }

        public void Stop()
        {
            this._audioSource.Stop();
        }
    }
}
