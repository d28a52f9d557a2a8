/*
 * Names a character's movement phases on the ground and in the air.
 */
namespace IxveRio.EgoProtocol
{
    public enum CharacterPhysicsState
    {
        Standing,
        Walking,
        Rising,
        Falling,
        Landing
    }
}
