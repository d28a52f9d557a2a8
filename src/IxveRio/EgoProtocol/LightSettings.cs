/*
 * On start, finds the setting whose mechanics type matches the scene's StageEngine. It applies
 * that setting's intensity, bounce intensity and colour to this object's light, and leaves the
 * light unchanged when nothing matches.
 */
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class LightSettings : MonoBehaviour
    {
        private Light _light;
        public Setting[] Settings;

        private void Start()
        {
            _light = GetComponent<Light>();

            // The StageEngine lookup runs again for every setting compared.
            var setting = Settings.FirstOrDefault(f => f.Mechanics == FindObjectOfType<StageEngine>().Mechanics);
            if (setting != null)
            {
                _light.intensity = setting.Intensity;
                _light.bounceIntensity = setting.BounceIntensity;
                _light.color = setting.Color;
            }
        }

        [System.Serializable]
        public class Setting
        {
            public MechanicsType Mechanics;
            public float Intensity;
            public float BounceIntensity;
            public Color Color;
        }
    }
}
