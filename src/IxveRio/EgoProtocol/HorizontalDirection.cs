/*
 * Encodes horizontal direction as the sign of movement along x.
 */
namespace IxveRio.EgoProtocol
{
    public enum HorizontalDirection
    {
        Left = -1,
        Right = 1
    }
}
