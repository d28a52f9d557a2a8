/*
 * Parsed by name from each stage's mechanics attribute, so spellings must match exactly.
 */
namespace IxveRio.EgoProtocol
{
    public enum MechanicsType
    {
        Columns,
        Cross,
        Swapper,
        MissingTile
    }
}
