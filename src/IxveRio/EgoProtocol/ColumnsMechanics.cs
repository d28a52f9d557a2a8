/*
 * Lets vertical drags shift the whole column that holds the tile under the drag's end point, up or
 * down.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class ColumnsMechanics : TileMechanicsBase
	{
		public override void HandleOnDragUp(object sender, TouchEventArgs e)
		{
			// The end point of the drag picks the column, so a drag that starts off the grid still
			// works if it ends on a tile.
			var touched = GetTouchedTile(e.TouchEndPosition);
			if(touched != null)
			{
				MoveColumn(VerticalDirection.Up, touched.Column);
			}
		}

		public override void HandleOnDragDown(object sender, TouchEventArgs e)
		{
			var touched = GetTouchedTile(e.TouchEndPosition);
			if(touched != null)
			{
				MoveColumn(VerticalDirection.Down, touched.Column);
			}
		}
	}
}
