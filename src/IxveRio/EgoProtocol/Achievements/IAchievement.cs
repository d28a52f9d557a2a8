/*
 * Lets earned-achievement events carry a title without exposing counters.
 */
namespace IxveRio.EgoProtocol.Achievements
{
    public interface IAchievement
    {
        string Title { get; }
    }
}
