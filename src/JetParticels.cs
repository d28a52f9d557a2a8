/*
 * Clears this object's particle system at start and plays it each time the first CharacterPhysics
 * found in the scene jumps; it also logs a message whenever the particle transform's x scale is
 * negative.
 */
using System;
using IxveRio.EgoProtocol;
using UnityEngine;

public class JetParticels : MonoBehaviour {

    private CharacterPhysics _phisics;
    private ParticleSystem _jetParticles;

    private void Start () {
        _phisics = FindObjectOfType<CharacterPhysics>();
        _phisics.OnCharacterJump += _phisics_OnCharacterJump;
        _jetParticles = GetComponent<ParticleSystem>();
        _jetParticles.Clear();
    }

    private void _phisics_OnCharacterJump(object sender, System.EventArgs e)
    {
        _jetParticles.Play();
    }

    private void Update () {
        if (_jetParticles.transform.localScale.x < 0)
        {
            Debug.Log("scale changed!!!");
        }
    }
}
