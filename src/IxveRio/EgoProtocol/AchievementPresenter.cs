/*
 * Shows achievement titles one at a time. Callers queue achievements, and Update dequeues the next
 * one only while nothing is showing. Show sets the text and fires the Show animation trigger.
 * AnimationEndedCallback clears the showing flag, so the next frame's Update can take the next
 * item. A title that has already been shown is skipped for the rest of this component's life.
 */
using System.Collections;
using System.Collections.Generic;
using IxveRio.EgoProtocol.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class AchievementPresenter : MonoBehaviour {

	    private Animator _animator;
	    private Text _text;
	    private bool _isShowing;
	    /// <summary>
	    /// Created in Start, so EnqueueAchievement relies on Start having run first.
	    /// </summary>
	    private Queue _queue;

	    private List<IAchievement> _shownAchivs;
	    // Use this for initialization
	    void Start () {
		    _animator = GetComponent<Animator>();
		    _text = GetComponentInChildren<Text>();
			_queue = new Queue();
			_shownAchivs = new List<IAchievement>();
		}

		public void EnqueueAchievement(IAchievement achievement)
		{
			_queue.Enqueue(achievement);
		}

		private void Show(IAchievement achievement)
		{
			// Returning here leaves _isShowing false, so a repeated title costs one frame and the
			// next Update moves on to the following queued item.
			if (Contains(achievement))
			{
				return;
			}

			_shownAchivs.Add(achievement);
			_text.text = achievement.Title;
			_animator.SetTrigger("Show");
			_isShowing = true;
		}

		public void AnimationEndedCallback()
		{
			_animator.ResetTrigger("Show");
			_isShowing = false;
		}

	    void Update () {
		    if (_isShowing || _queue.Count <= 0)
		    {
			    return;
		    }

		    var achiev = _queue.Dequeue() as IAchievement;
			Show(achiev);
	    }

		/// <summary>
		/// Предотвращает повторный показ.
		/// </summary>
		private bool Contains(IAchievement achievement)
		{
			foreach (IAchievement ach in _shownAchivs)
			{
				if (achievement.Title == ach.Title)
				{
					return true;
				}
			}
			return false;
		}
	}
}
