/*
 * Data holder with a tile layer mask, start and end tiles, a frame object and a 3×3 tile array; it
 * has no behaviour of its own.
 */
using UnityEngine;
namespace IxveRio.EgoProtocol {
  [System.Serializable]
  public class Grid : MonoBehaviour {
    [SerializeField]
    public LayerMask TilesLayer;

    [SerializeField]
    public Tile StartTile;
    
    [SerializeField]
    public Tile EndTile;


    [SerializeField]
    public GameObject Frame;

    [SerializeField]
    public Tile[,] Tiles = new Tile[3, 3];
  }
}
