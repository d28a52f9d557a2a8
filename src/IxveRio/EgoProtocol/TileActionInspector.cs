/*
 * At Start it places an indicator sprite on every tile whose action is neither Start nor Nothing,
 * and parents the sprite to that tile. The first push of the action button hides all indicators
 * and the crosshair, then unsubscribes, so this happens only once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
	public class TileActionInspector : MonoBehaviour
	{
		public Sprite JumpSprite;
		public Sprite HaltSprite;
		public Sprite ShootSprite;
		public GameObject Indicator;
		NewActionButton _actionBtn;
		List<GameObject> _indicators;
		SwitchCrosshair _cross;

		void Start()
		{
			_actionBtn = FindObjectOfType<NewActionButton>();
			_actionBtn.OnPush += HandleOnPush;
			_cross = FindObjectOfType<SwitchCrosshair>();
			_indicators = new List<GameObject>();
			// Only tiles that exist when Start runs get an indicator.
			foreach(var tile in FindObjectsOfType<Tile>().Where(t => t.ActionType != TileAction.Start && t.ActionType != TileAction.Nothing).ToList())
			{
				var instance = Instantiate(Indicator) as GameObject;
				instance.transform.parent = tile.transform;
				// Placed at the tile's x and y with z set to -2.
				instance.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y, -2);
				var sprite = instance.GetComponent<SpriteRenderer>();
				// Actions other than these three keep the prefab's own sprite.
				switch(tile.ActionType)
				{
					case TileAction.Halt:
						sprite.sprite = HaltSprite;
						break;
					case TileAction.Jump:
						sprite.sprite = JumpSprite;
						break;
					case TileAction.Shoot:
						sprite.sprite = ShootSprite;
						break;
				}

				_indicators.Add(instance);
			}
		}

		void HandleOnPush(object sender, System.EventArgs e)
		{
			foreach(var indicator in _indicators)
			{
				indicator.SetActive(false);
			}
			_cross.Hide();
			// Unsubscribing makes later pushes leave the hidden indicators alone.
			_actionBtn.OnPush -= HandleOnPush;
		}
	}
}
