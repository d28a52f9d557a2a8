/*
 * Swaps two adjacent tiles: the tile under the drag start with the tile under the drag end.
 * Vertical drags check adjacency within a column and horizontal drags within a row. A permitted
 * swap raises the moved notice, starts both tiles gliding and exchanges their Row and Column at
 * once. A refused swap that involves the character's tile raises a blocked notice instead.
 * Subclasses can change the rule by overriding CanSwap.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class SwapperMechanics : TileMechanicsBase
	{
		public override void HandleOnDragDown(object sender, TouchEventArgs e)
		{
			var first = GetTouchedTile(e.TouchStartPosition);
			var second = GetTouchedTile(e.TouchEndPosition);

			SwapTiles(first, second, false);
		}

		public override void HandleOnDragUp(object sender, TouchEventArgs e)
		{
			var first = GetTouchedTile(e.TouchStartPosition);
			var second = GetTouchedTile(e.TouchEndPosition);

			SwapTiles(first, second, false);
		}

		public override void HandleOnDragLeft(object sender, TouchEventArgs e)
		{
			var first = GetTouchedTile(e.TouchStartPosition);
			var second = GetTouchedTile(e.TouchEndPosition);

			SwapTiles(first, second, true);
		}

		public override void HandleOnDragRight(object sender, TouchEventArgs e)
		{
			var first = GetTouchedTile(e.TouchStartPosition);
			var second = GetTouchedTile(e.TouchEndPosition);

			SwapTiles(first, second, true);
		}

		/// <summary>
		/// For a horizontal drag the tiles must share a row with columns one apart. For example,
		/// (2,3) and (2,4) pass, but (2,3) and (3,4) fail. A vertical drag needs the same test on
		/// columns and rows swapped. The character's tile never moves.
		/// </summary>
		protected virtual bool CanSwap(Tile first, Tile second, bool horizontal)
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
			return false;
		}

		void SwapTiles(Tile first, Tile second, bool horizontal)
		{
			// A drag that starts or ends off every tile does nothing.
			if(first == null || second == null)
			{
				return;
			}

			if(CanSwap(first, second, horizontal))
			{
				// Listeners are notified before any position or index changes.
				NotifyTilesMoved();
				// The first tile's position and indices are saved because they are overwritten
				// before the second tile takes them.
				var tempPosition = first.transform.position;
				var tempRow = first.Row;
				var tempColumn = first.Column;
				// MoveTo only starts the glide, while Row and Column change at once.
				first.MoveTo(second.transform.position);
				first.Row = second.Row;
				first.Column = second.Column;
				second.MoveTo(tempPosition);
				second.Row = tempRow;
				second.Column = tempColumn;
			}
			else
			{
				var character = GetCharacterTile();
				// Dropping on the same tile, or a refusal that does not involve the character,
				// shows no indicator.
				if(first != second && (character == first || character == second))
				{
					NotifyTileBlocked(character);
				}
			}
		}
	}
}
