// Stand-in for Unity's animation, audio and rendering components: Animator, AudioSource, AudioClip, ParticleSystem, Light, renderers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public class Event
        {
            public string key;
            public float delay;
            public string method;
        }

        /// <summary>Host: animation events of the clips, each sent after its delay once its trigger or parameter value starts the clip; a clip that another starts sends no more.</summary>
        public List<Event> Events = new List<Event>();
        private Dictionary<string, int> _parameters = new Dictionary<string, int>();
        private HashSet<string> _playing = new HashSet<string>();

        public void AddEvent(string key, float delay, string method)
        {
            var animationEvent = new Event();
            animationEvent.key = key;
            animationEvent.delay = delay;
            animationEvent.method = method;
            Events.Add(animationEvent);
        }

        /// <summary>Host: a looping clip of the default state, sending method every period.</summary>
        public void AddLoop(float period, string method)
        {
            var invocation = new Engine.Invocation(this, method, Time.time + period, period);
            invocation.action = delegate { Engine.Send(gameObject, method, null); };
            Engine.Invokes.Add(invocation);
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = 1;
            Play(name);
        }

        public void ResetTrigger(string name)
        {
            _parameters.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value ? 1 : 0;
            // Unity's controller lets its transitions decide what a parameter change plays, but
            // this stub matches clips by a key, so a bool gives a key such as name=True or
            // name=False.
            Play(name + "=" + value);
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
            Play(name + "=" + value);
        }

        public bool GetBool(string name)
        {
            return GetInteger(name) != 0;
        }

        public int GetInteger(string name)
        {
            int value;
            return _parameters.TryGetValue(name, out value) ? value : 0;
        }

        private void Play(string key)
        {
            var clip = Events.Where(e => e.key == key).ToList();
            if (clip.Count == 0 || _playing.Contains(key))
            {
                return;
            }
            Engine.Invokes.RemoveAll(i => i.target == this && i.repeat < 0);
            _playing.Clear();
            _playing.Add(key);
            var length = clip.Max(e => e.delay);
            foreach (var animationEvent in clip)
            {
                var method = animationEvent.method;
                var invocation = new Engine.Invocation(this, method, Time.time + animationEvent.delay, -1);
                invocation.action = delegate
                {
                    if (animationEvent.delay >= length)
                    {
                        _playing.Remove(key);
                    }
                    Engine.Send(gameObject, method, null);
                };
                Engine.Invokes.Add(invocation);
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        private bool _playing;
        private float _end;

        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || Time.unscaledTime < _end); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _end = Time.unscaledTime + clip.length;
            Engine.Print("sound " + clip.name + (volume > 0 ? "" : " (muted)"));
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class ParticleSystem : Component
    {
        public int played;

        /// <summary>
        /// Play only counts its calls in played and Clear does nothing, unlike Unity, which emits
        /// and clears particles.
        /// </summary>
        public void Play()
        {
            played++;
        }

        public void Clear()
        {
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public float bounceIntensity = 1;
        public Color color = Color.white;
    }

    public class Renderer : Behaviour
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
