/*
 * Names possible actions; Nothing, value zero, is the default of a new field.
 */
namespace IxveRio.EgoProtocol
{
    public enum TileAction
    {
        Nothing,
        Start,
        Jump,
        Shoot,
        Halt
    }
}
