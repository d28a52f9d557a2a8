/*
 * Plays background music on one looping source and named sound effects on a fixed set of one-shot
 * sources, following the sound and music settings saved in PlayerPrefs. Awake keeps the object
 * across scene loads, writes default settings, and creates one effect source per AudioClips entry.
 * PlayClip then picks an idle source and the entry whose Name matches. Muting sets volumes to 0
 * rather than stopping playback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol.Sound
{
    public class SoundPlayer : MonoBehaviour
    {
        [System.Serializable]
        public class AudioClipData
        {
            public string Name = "Audio Clip";
            public AudioClip AudioClip;
        }

        public AudioClip[] BackgroundMusicTracks;
        public AudioClipData[] AudioClips;

        private AudioSource _bgmAudioSource;
        private List<AudioSource> _sfxAudioSources;
        private bool _soundMuted;
        private bool _musicMuted;

        private void Awake()
        {
            DontDestroyOnLoad(this);
            if (!PlayerPrefs.HasKey("Sound"))
                PlayerPrefs.SetString("Sound", "True");

            if (!PlayerPrefs.HasKey("Music"))
                PlayerPrefs.SetString("Music", "True");

            PlayerPrefs.Save();

            // The stored strings must parse as booleans; Awake writes "True" for whichever key is
            // missing.
            _soundMuted = !bool.Parse(PlayerPrefs.GetString("Sound"));
            _musicMuted = !bool.Parse(PlayerPrefs.GetString("Music"));

            _bgmAudioSource = gameObject.AddComponent<AudioSource>();
            _bgmAudioSource.volume = _musicMuted ? 0 : 1;
            _bgmAudioSource.loop = true;
            _sfxAudioSources = new List<AudioSource>();

            // create audio sources
            for (int i = 0; i < AudioClips.Count(); i++)
            {
                AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();
                newAudioSource.volume = _soundMuted ? 0 : 1;
                newAudioSource.loop = false;
                _sfxAudioSources.Add(newAudioSource);
            }
        }

        public void SetMute(bool muteSound, bool muteMusic)
        {
            // Only the live volumes change; the PlayerPrefs values read in Awake are not
            // rewritten.
            _soundMuted = muteSound;
            _musicMuted = muteMusic;
            _bgmAudioSource.volume = _musicMuted ? 0 : 1;
            foreach (AudioSource aSource in _sfxAudioSources)
            {
                aSource.volume = _soundMuted ? 0 : 1;
            }
        }

        // BGM

        public void PlayBGM(int trackIndex)
        {
            // Out-of-range indexes are clamped: with three tracks, 7 plays the last and -1 plays
            // the first.
            _bgmAudioSource.clip = BackgroundMusicTracks[Mathf.Clamp(trackIndex, 0,
                BackgroundMusicTracks.Count() - 1)];
            _bgmAudioSource.Play();
        }

        public void StopBGM()
        {
            _bgmAudioSource.Stop();
        }

        // Audio Clips

        public void PlayClip(string clipName)
        {
            AudioSource freeAudioSource = GetFreeAudioSource();
            if (freeAudioSource != null)
            {
                // The first entry with the given Name wins. An unknown name or an empty clip plays
                // nothing, and the idle source keeps its old clip.
                AudioClipData clipData = AudioClips.FirstOrDefault(c => c.Name == clipName);
                AudioClip clip = clipData != null ? clipData.AudioClip : null;
                
                if (clip != null)
                {
                    freeAudioSource.clip = clip;
                    freeAudioSource.Play();
                }
            }
        }

        public void StopClip(string clipName)
        {
            AudioSource clipSource = null;
            // This matches the AudioClip asset's own name, not the AudioClipData Name used by
            // PlayClip, and stops only the first source holding that clip.
            if ((clipSource = _sfxAudioSources.FirstOrDefault(s => s.clip != null && s.clip.name == clipName))
                != null)
            {
                clipSource.Stop();
            }
        }

        private AudioSource GetFreeAudioSource()
        {
            return _sfxAudioSources.FirstOrDefault(a => !a.isPlaying);
        }
    }
}
