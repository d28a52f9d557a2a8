/*
 * Sets the main camera's orthographic size once at start, picking an inspector value by aspect
 * ratio.
 */
using UnityEngine;

public class AspectRatioCamera : MonoBehaviour
{
    public float _16x9 = 12;
    public float _16x10 = 12.5f;
    public float _4x3 = 15;
    public float _3x2 = 13.5f;
	private void Start ()
	{
        // Widest first: 1920x1080 gives 1.78 and uses _16x9; under 1.3 nothing changes.
        if (Camera.main.aspect >= 1.66f)
        {
            Camera.main.orthographicSize = _16x9;
        }
        else if (Camera.main.aspect >= 1.59f)
        {
            Camera.main.orthographicSize = _16x10;
        }
        else if (Camera.main.aspect >= 1.5f)
        {
            Camera.main.orthographicSize = _3x2;
        }
        else if (Camera.main.aspect >= 1.3f)
        {
            Camera.main.orthographicSize = _4x3;
        }
	}
}
