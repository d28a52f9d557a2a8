/*
 * Moves this object each frame to the mouse's world position, at z 0.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
	private void Update ()
	{
	    var mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(mouse.x, mouse.y, 0);
        Debug.Log(mouse);
	}
}
