namespace IxveRio.EgoProtocol.Data
{
	public class Stage
	{
		/// <summary>
		/// "D" world number, "S" stage number counted across all worlds, as in "D2S10".
		/// </summary>
		public string Index { get; set; }

		/// <summary>
		/// "Stage " followed by the stage number; screens drop the first six characters to show
		/// the number alone.
		/// </summary>
		public string Title { get; set; }

		public MechanicsType MechanicsType { get; set; }

		public int MusicTrack { get; set; }

		/// <summary>
		/// Seconds a run may take and still earn the time star.
		/// </summary>
		public int TargetTime { get; set; }

		public int TotalCoins { get; set; }

		public bool Unlocked { get; set; }

		/// <summary>
		/// Best stars of any clear.
		/// </summary>
		public int StarsEarned { get; set; }

		/// <summary>
		/// Stars, time and coins of the last clear.
		/// </summary>
		public int CurrentStars { get; set; }

		public int CurrentRunTime { get; set; }

		public int CurrentCoins { get; set; }
	}
}
