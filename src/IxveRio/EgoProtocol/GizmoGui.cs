/*
 * Shows the character's gizmo count over the stage's coin total. The " / total" tail is built once
 * at Start and the label starts at 0; each gizmo-change event rewrites it, e.g. 3 gizmos out of 12
 * gives "3 / 12".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class GizmoGui : MonoBehaviour
    {

	    private Text _text;
		private CharacterAI _character;
        // Use this for initialization
        void Start () {
	        _text = GetComponent<Text>();

			_character = FindObjectOfType<CharacterAI>();

			_character.OnGizmoCountChanged += HandleOnGizmoCountChanged;

			var engine = FindObjectOfType<StageEngine>();
			_tailText = " / " + engine.CurrentStage.TotalCoins;

	        _text.text = "0" + _tailText;
	    }

		private void HandleOnGizmoCountChanged(object sender, EventArgs e)
		{
			_text.text = _character.GizmoCount + _tailText;
		}

		private string _tailText;
	}
}
