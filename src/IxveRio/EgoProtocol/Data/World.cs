/*
 * Groups stages under a title. TotalStars allows three per stage, so four stages give 12, and
 * StarsEarned recounts the stages' stars on every read.
 */
using System.Collections.Generic;

namespace IxveRio.EgoProtocol.Data
{
	public class World
	{
		public string Title { get; set; }

		public string ResourceFilename { get; set; }

		public int TotalStars
		{
			get { return Stages.Count*3; }
		}

		public int StarsEarned
		{
			get { return CountStars(); }
		}

		public List<Stage> Stages { get; set; }

		public World()
		{
			Stages = new List<Stage>();
		}

		private int CountStars()
		{
			var count = 0;
			foreach (var stage in Stages)
				count += stage.StarsEarned;

			return count;
		}
	}
}
