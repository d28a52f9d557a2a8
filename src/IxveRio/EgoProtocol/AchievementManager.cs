/*
 * Every counter setter and stage clear goes through SetCount. SetCount updates the shared
 * GameplayAchievement, stores its count under "Achievement"+Key, sets "Earned"+Key and raises
 * AchievementEarned when the threshold is first met, then saves. Init must run at startup to load
 * the counts. Before it, getters read 0, and the next increment writes over the saved value
 * starting from 0.
 */
using System;
using IxveRio.EgoProtocol.Achievements;
using IxveRio.EgoProtocol.Data;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class AchievementEventArgs : EventArgs
    {
        public AchievementEventArgs(IAchievement achievement)
        {
            Achievement = achievement;
        }

        public IAchievement Achievement { get; private set; }
    }

    /// <summary>
    /// Keeps the gameplay counters and the achievements earned in PlayerPrefs, so they add up
    /// across stages and sessions; each achievement is earned once.
    /// </summary>
    public static class AchievementManager
    {
        /// <summary>
        /// Raised at most once per achievement between Clears, with a null sender; handlers
        /// attached later never see earlier awards.
        /// </summary>
        public static event EventHandler<AchievementEventArgs> AchievementEarned;

        private static readonly GameplayAchievement _jumper = new GameplayAchievement("Jumps", "Jumper", 10);
        private static readonly GameplayAchievement _patient = new GameplayAchievement("Stops", "Patient", 5);
        private static readonly GameplayAchievement _robotHunter = new GameplayAchievement("RobotsKilled", "Robot hunter", 3);
        private static readonly GameplayAchievement _collector = new GameplayAchievement("AmmoCollected", "Collector", 2);
        private static readonly GameplayAchievement _reader = new GameplayAchievement("LogsCollected", "Reader", 1);
        private static readonly GameplayAchievement _firstClear = new GameplayAchievement("FirstClear", "First clear", 1);
        private static readonly GameplayAchievement _perfect = new GameplayAchievement("ThreeStars", "Perfect stage", 1);
        private static readonly GameplayAchievement[] _all = { _jumper, _patient, _robotHunter, _collector, _reader, _firstClear, _perfect };

        public static int Jumps
        {
            get { return _jumper.Count; }
            // Callers pass the new total, as in Jumps++; a lower value is stored too but never
            // revokes an earned achievement.
            set { SetCount(_jumper, value); }
        }

        public static int Stops
        {
            get { return _patient.Count; }
            set { SetCount(_patient, value); }
        }

        public static int RobotsKilled
        {
            get { return _robotHunter.Count; }
            set { SetCount(_robotHunter, value); }
        }

        public static int AmmoCollected
        {
            get { return _collector.Count; }
            set { SetCount(_collector, value); }
        }

        public static int LogsCollected
        {
            get { return _reader.Count; }
            set { SetCount(_reader, value); }
        }

        public static void Init()
        {
            foreach (var achievement in _all)
            {
                achievement.Count = PlayerPrefs.GetInt("Achievement" + achievement.Key);
            }
        }

        public static void ProcessClearedStage(Stage stage)
        {
            // FirstClear and ThreeStars use a count of 1 as a flag that meets threshold 1, so
            // repeated clears rewrite 1 and raise nothing new.
            SetCount(_firstClear, 1);
            // Reads CurrentStars, so call this only after SetStageCleared has scored the run.
            if (stage.CurrentStars == 3)
            {
                SetCount(_perfect, 1);
            }
        }

        public static void Clear()
        {
            foreach (var achievement in _all)
            {
                achievement.Count = 0;
                PlayerPrefs.DeleteKey("Achievement" + achievement.Key);
                PlayerPrefs.DeleteKey("Earned" + achievement.Key);
            }
            PlayerPrefs.Save();
        }

        private static void SetCount(GameplayAchievement achievement, int count)
        {
            achievement.Count = count;
            PlayerPrefs.SetInt("Achievement" + achievement.Key, count);
            // Example: Jumps going from 9 to 10 meets threshold 10 with Earned at 0, so Earned
            // becomes 1 and the event fires; a later 11 finds Earned at 1 and skips.
            if (count >= achievement.Threshold && PlayerPrefs.GetInt("Earned" + achievement.Key) == 0)
            {
                PlayerPrefs.SetInt("Earned" + achievement.Key, 1);
                var handler = AchievementEarned;
                if (handler != null)
                {
                    handler(null, new AchievementEventArgs(achievement));
                }
            }
            // Saving on every change keeps counts and flags on disk even if the game stops
            // abruptly.
            PlayerPrefs.Save();
        }
    }
}
