/*
 * Narrows the swapper rule so that a tile can only trade places with a blank tile next to it, in a
 * sliding-puzzle way, and never with the character's tile. The row, column and character checks
 * copy the base rule but add the blank-tile test in front.
 */
using System;
using System.Linq;

namespace IxveRio.EgoProtocol
{
	public class MissingTileMechanics : SwapperMechanics
	{
		protected override bool CanSwap(Tile first, Tile second, bool horizontal)
		{
			// Exactly one of the two tiles must be blank. Two blanks or two solid tiles fail here,
			// before any adjacency is checked.
			if((first.BlankTile && !second.BlankTile) || (!first.BlankTile && second.BlankTile))
			{
				if(horizontal)
				{
					if(first.Row == second.Row)
					{
						if(first.Column + 1 == second.Column || first.Column - 1 == second.Column)
						{
							var character = GetCharacterTile();
							if(first != character && second != character)
							{
								return true;
							}
						}
					}
				}
				else
				{
					if(first.Column == second.Column)
					{
						if(first.Row + 1 == second.Row || first.Row - 1 == second.Row)
						{
							var character = GetCharacterTile();
							if(first != character && second != character)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Scans Tiles in order and returns the first blank tile that is one column or one row away
		/// from the given tile, never diagonal. It returns null when there is none.
		/// </summary>
		Tile GetBlankNeighbour(Tile tile)
		{
			for(var i = 0; i < Tiles.Count(); i++)
			{
				var t = Tiles[i];
				if((t.Row == tile.Row && (t.Column == tile.Column - 1 || t.Column == tile.Column + 1) && t.BlankTile) || (t.Column == tile.Column && (t.Row == tile.Row - 1 || t.Row == tile.Row + 1) && t.BlankTile))
				{
					return t;
				}
			}
			return null;
		}
	}
}
