/*
 * Names the kinds of item, from pickups to hazards and exits.
 */
namespace IxveRio.EgoProtocol
{
    public enum ItemType
    {
        Gizmo,
        Ammo,
        StoryLog,
        Switch,
        Exit,
        Spikes
    }
}
