/*
 * Holds one achievement's PlayerPrefs key suffix, title, threshold and running count;
 * AchievementManager sets Count and compares it with Threshold, and only Count changes after
 * construction.
 */
using IxveRio.EgoProtocol.Achievements;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// Earned once its counter, kept by AchievementManager, reaches Threshold.
    /// </summary>
    public class GameplayAchievement : IAchievement
    {
        public GameplayAchievement(string key, string title, int threshold)
        {
            Key = key;
            Title = title;
            Threshold = threshold;
        }

        public string Key { get; private set; }
        public string Title { get; private set; }
        public int Threshold { get; private set; }
        public int Count { get; set; }
    }
}
