/*
 * Places a marker at a tile position and triggers its "Flash" animation. An animation-end callback
 * counts down the loops set by Show and triggers "Off" when the count reaches zero.
 */
using UnityEngine;

public class TileBlockedIndicator : MonoBehaviour
{
	private Animator _animator;
	private int _loops;


	// Use this for initialization
	void Start () {
        _animator = this.GetComponent<Animator>();
	}

    public void Show(float x, float y)
    {
        transform.position = new Vector3(x, y, -1f);
        _animator.SetTrigger("Flash");
    }

    public void Show(float x, float y, int loopNumber)
    {
        transform.position = new Vector3(x, y, -1f);
        _animator.SetTrigger("Flash");
        _loops = loopNumber;
    }

    //Callback when animation 'Flash' plays to end
    public void FlashAnimationEndedCallback()
    {
        _loops--;

        // With Show(x, y, 2), the first callback leaves 1 and the second leaves 0, which triggers
        // Off. Only an exact zero does this.
        if (_loops == 0)
        {
            _animator.SetTrigger("Off");
        }
    }
}
