/*
 * Signed vertical direction, Up +1 and Down -1, like HorizontalDirection.
 */
namespace IxveRio.EgoProtocol
{
    public enum VerticalDirection
    {
        Up = 1,
        Down = -1
    }
}
