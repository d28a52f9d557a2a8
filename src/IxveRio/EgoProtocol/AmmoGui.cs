/*
 * Mirrors the character's ammo count into this object's Text: it subscribes to the CharacterAI
 * found at Start, and every ammo-change event rewrites the label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class AmmoGui : MonoBehaviour {
		private Text _text;
	    private CharacterAI _character;
	    // Use this for initialization
	    void Start () {
		    _text = GetComponent<Text>();

		    _character = FindObjectOfType<CharacterAI>();

		    _character.OnAmmoCountChanged += HandleOnAmmoCountChanged;
		}

	    private void HandleOnAmmoCountChanged(object sender, EventArgs e)
	    {
		    _text.text = _character.AmmoCount.ToString();
		}
    }
}
