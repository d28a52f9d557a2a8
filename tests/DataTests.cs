/*
 * Checks the stage and story repositories and the achievement counters against the save folder
 * that each Game creates and deletes. A StageRepository or StoryDataRepository constructed later
 * reads what an earlier instance saved, which is how these tests check persistence. The
 * achievement handler joins a static event, so it is removed in a finally block.
 */
using System.IO;
using System.Linq;
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Achievements;
using IxveRio.EgoProtocol.Data;
using Xunit;

public class DataTests
{
    [Fact]
    public void StarRule_OneForTheClearOneForTheTimeOneForAllCoinsAndTheBestIsKept()
    {
        using (new Game())
        {
            var repository = new StageRepository();
            // With a 60 second limit and two coins in this stage: 61 s and 1 coin earn only the
            // clear star, and 60 s also earns the time star, so the limit is inclusive. 20 s with
            // no coins again gives 2, and 60 s with both coins gives 3.
            repository.SetStageCleared("D1S1", 61, 1, false);
            Assert.Equal(1, repository.GetStage("D1S1").CurrentStars);
            repository.SetStageCleared("D1S1", 60, 1, false);
            Assert.Equal(2, repository.GetStage("D1S1").CurrentStars);
            repository.SetStageCleared("D1S1", 20, 0, false);
            Assert.Equal(2, repository.GetStage("D1S1").CurrentStars);
            repository.SetStageCleared("D1S1", 60, 2, false);
            Assert.Equal(3, repository.GetStage("D1S1").CurrentStars);
            // A slow run with no coins drops CurrentStars to 1, while StarsEarned keeps the best,
            // 3. CurrentRunTime records this last run's 90 s, as a repository reading the saved
            // file shows.
            repository.SetStageCleared("D1S1", 90, 0, false);
            var saved = new StageRepository().GetStage("D1S1");
            Assert.Equal(1, saved.CurrentStars);
            Assert.Equal(3, saved.StarsEarned);
            Assert.Equal(90, saved.CurrentRunTime);
        }
    }

    [Fact]
    public void Stages_RunOnAcrossWorldsAndEndAfterTheLast()
    {
        using (new Game())
        {
            var repository = new StageRepository();
            // Stage numbers run on across worlds, so D2S10 follows D1S9. The last stage, D5S45,
            // has an empty next index, and D6S46 finds no stage.
            Assert.Equal("D2S10", repository.GetNextIndex("D1S9"));
            Assert.Equal("", repository.GetNextIndex("D5S45"));
            Assert.Null(repository.GetStage("D6S46"));
            Assert.Equal("World 2", repository.GetWorld("D2S10").Title);
            // A new save opens only World 1; clearing its last stage, D1S9, unlocks D2S10 and with
            // it World 2.
            Assert.Equal("World 1", repository.GetLastUnlockedWorld().Title);
            repository.SetStageCleared("D1S9", 10, 2, false);
            Assert.True(repository.GetStage("D2S10").Unlocked);
            Assert.Equal("World 2", repository.GetLastUnlockedWorld().Title);
        }
    }

    [Fact]
    public void Repository_BuildsFromTheBundledDataOnceThenReadsTheSavedFile()
    {
        using (var game = new Game())
        {
            var file = Path.Combine(game.Folder, "StageData.xml");
            // Deleting the file first means the next repository cannot read a save, so it must
            // build from the bundled data and write the file again.
            File.Delete(file);
            var repository = new StageRepository();
            Assert.True(File.Exists(file));
            var stages = repository.GetStagesFlat();
            Assert.Equal(45, stages.Count);
            Assert.Equal(new[] { MechanicsType.Columns, MechanicsType.Cross, MechanicsType.Swapper, MechanicsType.MissingTile },
                stages.Take(4).Select(s => s.MechanicsType).ToArray());
            // On a fresh build only D1S1 is unlocked; stages[9], the tenth stage and so D2S10,
            // uses music track 2.
            Assert.Equal(new[] { "D1S1" }, stages.Where(s => s.Unlocked).Select(s => s.Index).ToArray());
            Assert.Equal(2, stages[9].MusicTrack);
            // Editing the saved title shows that later repositories read the file. ClearData then
            // makes the next repository rebuild, so the bundled title returns.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Title>World 1</Title>", "<Title>Saved</Title>"));
            Assert.Equal("Saved", new StageRepository().Worlds[0].Title);
            repository.ClearData();
            Assert.Equal("World 1", new StageRepository().Worlds[0].Title);
        }
    }

    [Fact]
    public void ClearedStage_MarksItsCollectedLogSeen()
    {
        using (new Game())
        {
            new StageRepository().SetStageCleared("D1S1", 10, 2, false);
            Assert.DoesNotContain(new StoryDataRepository().StoryItems, i => i.Seen);
            // With the last argument false no story item becomes seen; with true exactly one does,
            // the Log.
            new StageRepository().SetStageCleared("D1S1", 10, 2, true);
            Assert.Equal(new[] { StoryItemType.Log }, new StoryDataRepository().StoryItems.Where(i => i.Seen).Select(i => i.ItemType).ToArray());
        }
    }

    [Fact]
    public void Achievements_AreEarnedOnceUntilClearForgetsThem()
    {
        using (new Game())
        {
            var earned = new System.Collections.Generic.List<IAchievement>();
            System.EventHandler<AchievementEventArgs> handler = (s, e) => earned.Add(e.Achievement);
            AchievementManager.AchievementEarned += handler;
            try
            {
                AchievementManager.Init();
                // Setting 2 earns nothing, and the first increment to 3 earns Robot hunter; the
                // single title shows that 4 does not earn it again. Init keeps the stored 4, while
                // Clear resets the count to 0 and lets reaching 3 earn it a second time.
                AchievementManager.RobotsKilled = 2;
                Assert.Empty(earned);
                AchievementManager.RobotsKilled++;
                AchievementManager.RobotsKilled++;
                AchievementManager.Init();
                Assert.Equal(4, AchievementManager.RobotsKilled);
                Assert.Equal(new[] { "Robot hunter" }, earned.Select(a => a.Title).ToArray());
                AchievementManager.Clear();
                AchievementManager.Init();
                Assert.Equal(0, AchievementManager.RobotsKilled);
                AchievementManager.RobotsKilled = 3;
                Assert.Equal(2, earned.Count);
            }
            finally
            {
                AchievementManager.AchievementEarned -= handler;
            }
        }
    }
}
