/*
 * Enables the bloom effect from the saved "Shaders" preference, and toggles it, saving the new
 * state as text.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraBloom : MonoBehaviour
{
    public BloomOptimized Bloom;

    private void Awake()
    {
        Bloom.enabled = bool.Parse(PlayerPrefs.GetString("Shaders"));
    }

    public void ToggleBloom()
    {
        Bloom.enabled = !Bloom.enabled;
        PlayerPrefs.SetString("Shaders", Bloom.enabled.ToString());
    }
}
