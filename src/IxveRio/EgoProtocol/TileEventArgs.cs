/*
 * Carries a current and a previous tile for tile events. The one-tile constructor sets both to the
 * same tile.
 */
using System;

namespace IxveRio.EgoProtocol
{
	public class TileEventArgs : EventArgs
	{
		public TileEventArgs(Tile tile)
		{
			CurrentTile = tile;
			PreviousTile = tile;
		}

		/// <summary>
		/// StageEngine passes a null previous tile on its first change.
		/// </summary>
		public TileEventArgs(Tile current, Tile previous)
		{
			CurrentTile = current;
			PreviousTile = previous;
		}

		public Tile CurrentTile
		{
			get; private set;
		}

		public Tile PreviousTile
		{
			get; private set;
		}
	}
}
