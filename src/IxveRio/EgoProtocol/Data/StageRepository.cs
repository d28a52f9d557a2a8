using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace IxveRio.EgoProtocol.Data
{
	/// <summary>
	/// Repository of the worlds and stages with the player's progress
	/// </summary>
	public class StageRepository
	{
		public List<World> Worlds { get; private set; }

		private readonly string _filename = Application.persistentDataPath + "/StageData.xml";

		public StageRepository()
		{
			Worlds = new List<World>();

			// As in StoryDataRepository: the first run builds the worlds from the bundled
			// StageData resource and saves them, later runs read the saved file.
			if (!File.Exists(_filename))
			{
				CreateInitialData();
				Save();
			}
			else
			{
				Load();
			}
		}

		public List<Stage> GetStagesFlat()
		{
			return Worlds.SelectMany(w => w.Stages).ToList();
		}

		/// <summary>
		/// Null when no stage has that index.
		/// </summary>
		public Stage GetStage(string index)
		{
			return GetStagesFlat().FirstOrDefault(s => s.Index == index);
		}

		public World GetWorld(string stageIndex)
		{
			return Worlds.FirstOrDefault(w => w.Stages.Any(s => s.Index == stageIndex));
		}

		/// <summary>
		/// The index of the stage after this one across worlds, or "" after the last stage.
		/// </summary>
		public string GetNextIndex(string index)
		{
			var stages = GetStagesFlat();
			var position = stages.FindIndex(s => s.Index == index);
			return position >= 0 && position + 1 < stages.Count ? stages[position + 1].Index : "";
		}

		public World GetLastUnlockedWorld()
		{
			return Worlds.LastOrDefault(w => w.Stages.Any(s => s.Unlocked));
		}

		/// <summary>
		/// Stores the run and its stars: one for the clear, one for a time within TargetTime, one
		/// for all the coins. Unlocks the next stage, marks a collected log seen and saves.
		/// </summary>
		public void SetStageCleared(string index, int time, int coins, bool logCollected)
		{
			var stage = GetStage(index);
			stage.CurrentRunTime = time;
			stage.CurrentCoins = coins;
			stage.CurrentStars = 1 + (time <= stage.TargetTime ? 1 : 0) + (coins >= stage.TotalCoins ? 1 : 0);
			stage.StarsEarned = Math.Max(stage.StarsEarned, stage.CurrentStars);

			var next = GetStage(GetNextIndex(index));
			if (next != null)
			{
				next.Unlocked = true;
			}

			if (logCollected)
			{
				var story = new StoryDataRepository();
				var log = story.StoryItems.FirstOrDefault(i => i.Index == index && i.ItemType == StoryItemType.Log);
				if (log != null)
				{
					log.Seen = true;
					story.Save();
				}
			}

			Save();
		}

		public void UnlockAllStages()
		{
			foreach (var stage in GetStagesFlat())
			{
				stage.Unlocked = true;
			}
			Save();
		}

		/// <summary>
		/// Deletes the saved progress; the next repository rebuilds from the bundled resource.
		/// </summary>
		public void ClearData()
		{
			File.Delete(_filename);
		}

		private void CreateInitialData()
		{
			var doc = new XmlDocument();
			doc.LoadXml(Resources.Load<TextAsset>("StageData").text);

			foreach (XmlElement worldNode in doc.GetElementsByTagName("World"))
			{
				var world = new World();
				world.Title = worldNode.GetAttribute("title");
				world.ResourceFilename = worldNode.GetAttribute("resource");

				foreach (XmlElement node in worldNode.GetElementsByTagName("Stage"))
				{
					var stage = new Stage();
					stage.Index = node.GetAttribute("index");
					stage.Title = node.GetAttribute("title");
					stage.MechanicsType = (MechanicsType)Enum.Parse(typeof(MechanicsType), node.GetAttribute("mechanics"));
					stage.MusicTrack = int.Parse(worldNode.GetAttribute("music"));
					stage.TargetTime = int.Parse(node.GetAttribute("time"));
					stage.TotalCoins = int.Parse(node.GetAttribute("coins"));
					stage.Unlocked = node.GetAttribute("unlocked") == "true";
					world.Stages.Add(stage);
				}

				Worlds.Add(world);
			}
		}

		private void Load()
		{
			using (var reader = File.OpenText(_filename))
			{
				var serializer = new XmlSerializer(typeof(List<World>));
				Worlds = serializer.Deserialize(reader) as List<World>;
			}
		}

		public void Save()
		{
			using (var writer = File.CreateText(_filename))
			{
				var serializer = new XmlSerializer(typeof(List<World>));
				serializer.Serialize(writer, Worlds);
			}
		}
	}
}
