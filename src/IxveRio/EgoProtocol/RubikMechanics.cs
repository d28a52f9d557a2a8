/*
 * Extends the column mechanics with left and right drags that shift a whole row. Only row moves
 * require the tile under the drag end to be Movable.
 */
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class RubikMechanics : ColumnsMechanics
	{
		public override void HandleOnDragRight(object sender, TouchEventArgs e)
		{
			var touched = GetTouchedTile(e.TouchEndPosition);
			// A null or non-Movable tile at the drag end cancels the row move silently.
			if(touched != null && touched.Movable)
			{
				MoveRow(HorizontalDirection.Right, touched.Row);
			}
		}

		public override void HandleOnDragLeft(object sender, TouchEventArgs e)
		{
			var touched = GetTouchedTile(e.TouchEndPosition);
			if(touched != null && touched.Movable)
			{
				MoveRow(HorizontalDirection.Left, touched.Row);
			}
		}
	}
}
