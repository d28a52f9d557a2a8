/*
 * Base behaviour for a 3x3 grid of sliding tiles: it gathers every Tile in the scene, tracks which
 * one the character is on, and slides a whole row or column one step with wrap-around. Subclasses
 * override the empty gesture handlers and call MoveRow or MoveColumn. These find the three tiles
 * in that line, refuse the move through OnTileBlocked when the character is on one, and otherwise
 * raise OnTilesMoved with a sound and animate the shift.
 */
using IxveRio.EgoProtocol.Sound;
using System;
using System.Linq;
using UnityEngine;

namespace IxveRio.EgoProtocol
{
    public class TileMechanicsBase : MonoBehaviour
    {
        protected CharacterPhysics _character;
        private Tile _currentTile;
        private SoundPlayer _soundPlayer;

        public event EventHandler<TileEventArgs> OnTileBlocked;
        public event EventHandler OnTilesMoved;

        public LayerMask TilesLayer { get; set; }

        /// <summary>
        /// Shared by all instances and replaced by each instance's Start; the helpers index it
        /// directly, so they need Start to have run.
        /// </summary>
        public static Tile[] Tiles { get; private set; }

        /// <summary>
        /// Empty by default; subclasses override these to choose which row or column to move.
        /// </summary>
        public virtual void HandleOnDragRight(object sender, TouchEventArgs e)
        {
        }

        public virtual void HandleOnDragLeft(object sender, TouchEventArgs e)
        {
        }

        public virtual void HandleOnDragDown(object sender, TouchEventArgs e)
        {
        }

        public virtual void HandleOnDragUp(object sender, TouchEventArgs e)
        {
        }

        public virtual void HandleOnTap(object sender, TouchEventArgs e)
        {
        }

        private void Awake()
        {
            _soundPlayer = FindObjectOfType<SoundPlayer>();
        }

        private void Start()
        {
            Tiles = FindObjectsOfType<Tile>();
            _character = FindObjectOfType<CharacterPhysics>();
            // Seeds the cache that GetCharacterTile checks first; null if no tile has the Start
            // action.
            _currentTile = GetStartTile();
        }

        private Tile GetStartTile()
        {
            for (int t = 0; t < Tiles.Count(); t++)
            {
                if (Tiles[t].ActionType == TileAction.Start)
                {
                    return Tiles[t];
                }
            }

            return null;
        }

        protected void NotifyTileBlocked(Tile tile)
        {
            if (tile == null)
            {
                return;
            }

            // Copying the delegate first stops a handler removed between the check and the call
            // from causing a null invocation.
            EventHandler<TileEventArgs> onTileBlocked = OnTileBlocked;
            if (onTileBlocked != null)
            {
                onTileBlocked(this, new TileEventArgs(tile));
            }
        }

        protected void NotifyTilesMoved()
        {
            // The sound is skipped when Awake found no SoundPlayer.
            EventHandler onTilesMoved = OnTilesMoved;
            if (onTilesMoved != null)
            {
                onTilesMoved(this, EventArgs.Empty);
            }

            if (_soundPlayer != null)
            {
                _soundPlayer.PlayClip("tile_move");
            }
        }

        /// <summary>
        /// Checks the cached tile first, then scans all tiles and caches the first that contains
        /// the character; returns null when none does.
        /// </summary>
        public Tile GetCharacterTile()
        {
            if (_currentTile != null && _currentTile.IsInside(_character.transform.position))
            {
                return _currentTile;
            }

            for (int i = 0; i < Tiles.Length; i++)
            {
                if (Tiles[i].IsInside(_character.transform.position))
                {
                    _currentTile = Tiles[i];
                    return _currentTile;
                }
            }

            return null;
        }

        /// <summary>
        /// Tests only x and y, so the touch depth is ignored; returns the first match or null.
        /// </summary>
        protected Tile GetTouchedTile(Vector3 position)
        {
            for (int i = 0; i < Tiles.Length; i++)
            {
                if (Tiles[i].IsInside(new Vector2(position.x, position.y)))
                {
                    return Tiles[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Expects three non-null tiles with distinct rows 1 to 3 and stores each at index Row - 1,
        /// so rows 2, 3, 1 come back ordered 1, 2, 3.
        /// </summary>
        protected Tile[] SortTilesByRow(Tile[] tiles)
        {
            Tile[] returnTiles = new Tile[3];
            for (int i = 0; i < 3; i++)
            {
                returnTiles[tiles[i].Row - 1] = tiles[i];
            }

            return returnTiles;
        }

        protected Tile[] SortTilesByColumn(Tile[] tiles)
        {
            Tile[] returnTiles = new Tile[3];
            for (int i = 0; i < 3; i++)
            {
                returnTiles[tiles[i].Column - 1] = tiles[i];
            }

            return returnTiles;
        }

        /// <summary>
        /// Takes the first three tiles with this column in array order, then orders them so index 0
        /// is row 1.
        /// </summary>
        protected Tile[] GetTilesInColumn(int columnIndex)
        {
            Tile[] tilesInColumn = new Tile[3];

            int index = 0;
            for (int t = 0; t < Tiles.Length; t++)
            {
                if (Tiles[t].Column == columnIndex)
                {
                    tilesInColumn[index] = Tiles[t];
                    index += 1;

                    if (index == 3)
                    {
                        break;
                    }
                }
            }

            tilesInColumn = SortTilesByRow(tilesInColumn);
            return tilesInColumn;
        }

        /// <summary>
        /// Row version of GetTilesInColumn: index 0 of the result is column 1.
        /// </summary>
        protected Tile[] GetTilesInRow(int rowIndex)
        {
            Tile[] tilesInRow = new Tile[3];

            int index = 0;
            for (int t = 0; t < Tiles.Length; t++)
            {
                if (Tiles[t].Row == rowIndex)
                {
                    tilesInRow[index] = Tiles[t];
                    index += 1;

                    if (index == 3)
                    {
                        break;
                    }
                }
            }

            tilesInRow = SortTilesByColumn(tilesInRow);
            return tilesInRow;
        }

        /// <summary>
        /// Slides row index one step in dir, wrapping the end tile round to the other side. It does
        /// nothing while any tile in the row is moving, and it reports a row that holds the
        /// character as blocked.
        /// </summary>
        protected void MoveRow(HorizontalDirection dir, int index)
        {
            var tiles = GetTilesInRow(index).ToList();

            if (tiles.Count(t => t.IsInside(_character.transform.position)) == 0)
            {
                if (tiles.Count(t => t.IsMoving) == 0)
                {
                    NotifyTilesMoved();

                    // For Right, the column 3 tile moves to the list's front, and a clone with its
                    // content off stays at the old spot to slide out. The original jumps to 8
                    // units left of column 1 to slide in, and both sit at z 5.
                    if (dir == HorizontalDirection.Right)
                    {
                        Tile tile = tiles[2];
                        tiles.Remove(tile);
                        tiles.Insert(0, tile);

                        tiles.Add(Instantiate(tile, new Vector3(tile.transform.position.x, tile.transform.position.y, 5), tile.transform.rotation) as Tile);
                        tiles.Last().DeactivateContent();

                        tile.transform.position = new Vector3(tiles[1].transform.position.x - 8, tile.transform.position.y, 5);
                    }
                    else
                    {
                        // Mirror case: the column 1 tile goes to the list's end, its clone is
                        // inserted at the front, and the original jumps to 8 units right of column
                        // 3.
                        Tile tile = tiles[0];
                        tiles.Remove(tile);
                        tiles.Add(tile);

                        tiles.Insert(0, Instantiate(tile, new Vector3(tile.transform.position.x, tile.transform.position.y, 5), tile.transform.rotation) as Tile);
                        tiles[0].DeactivateContent();

                        tile.transform.position = new Vector3(tiles[2].transform.position.x + 8, tile.transform.position.y, 5);
                    }
                    
                    // Each tile moves 8 units times the int value of dir along x, and its Column
                    // changes by that value, wrapping 4 to 1 and 0 to 3; with a step of +1,
                    // columns 3, 1, 2 become 1, 2, 3.
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        tiles[i].MoveTo(new Vector3(tiles[i].transform.position.x + 8 * (int)dir, tiles[i].transform.position.y, tiles[i].transform.position.z));
                        tiles[i].Column += (int)dir;
                        if (tiles[i].Column == 4)
                        {
                            tiles[i].Column = 1;
                        }
                        if (tiles[i].Column == 0)
                        {
                            tiles[i].Column = 3;
                        }
                    }

                    // When the clone finishes sliding it is destroyed, and the wrapped original
                    // returns to z 0.
                    if (dir == HorizontalDirection.Right)
                    {
                        tiles.Last().OnTargetReached += delegate(Tile sender)
                        {
                            Destroy(sender.gameObject);
                            tiles[0].transform.position = new Vector3(tiles[0].transform.position.x, tiles[0].transform.position.y, 0);
                        };
                    }
                    else
                    {
                        tiles[0].OnTargetReached += delegate(Tile sender)
                        {
                            Destroy(sender.gameObject);
                            tiles.Last().transform.position = new Vector3(tiles.Last().transform.position.x, tiles.Last().transform.position.y, 0);
                        };
                    }
                }
            }
            else
            {
                NotifyTileBlocked(tiles.First(t => t.IsInside(_character.transform.position)));
            }
        }

        /// <summary>
        /// Column version of MoveRow: y changes by 8 times the int value of verticalDirection while
        /// Row changes by minus that value, so raising y lowers the row number, with the same wrap.
        /// </summary>
        protected void MoveColumn(VerticalDirection verticalDirection, int index)
        {
            var tiles = GetTilesInColumn(index).ToList();

            if (tiles.Count(t => t.IsInside(_character.transform.position)) == 0)
            {
                if (tiles.Count(t => t.IsMoving) == 0)
                {
                    NotifyTilesMoved();

                    // For Down, the row 3 tile goes to the list's front and is placed 8 units
                    // above row 1, and a clone left at its old position slides off; depth and the
                    // clone's content are kept.
                    if (verticalDirection == VerticalDirection.Down)
                    {
                        Tile tile = tiles[2];
                        tiles.Remove(tile);
                        tiles.Insert(0, tile);

                        tiles.Add(Instantiate(tile, tile.transform.position, tile.transform.rotation) as Tile);

                        tile.transform.position = new Vector3(tile.transform.position.x, tiles[1].transform.position.y + 8 , tile.transform.position.z);
                    }
                    else
                    {
                        // Up mirrors this: the row 1 tile goes to the list's end and sits 8 units
                        // below row 3, with its clone at the front.
                        Tile tile = tiles[0];
                        tiles.Remove(tile);
                        tiles.Add(tile);

                        tiles.Insert(0, Instantiate(tile, tile.transform.position, tile.transform.rotation) as Tile);

                        tile.transform.position = new Vector3(tile.transform.position.x, tiles[2].transform.position.y - 8, tile.transform.position.z);
                    }

                    for (int i = 0; i < tiles.Count(); i++)
                    {
                        tiles[i].MoveTo(new Vector3(tiles[i].transform.position.x, tiles[i].transform.position.y + 8 * (int)verticalDirection, tiles[i].transform.position.z));
                        tiles[i].Row -= (int)verticalDirection;
                        if (tiles[i].Row == 4)
                        {
                            tiles[i].Row = 1;
                        }
                        if (tiles[i].Row == 0)
                        {
                            tiles[i].Row = 3;
                        }
                    }

                    // On arrival only the clone is destroyed.
                    if (verticalDirection == VerticalDirection.Down)
                    {
                        tiles.Last().OnTargetReached += delegate(Tile sender)
                        {
                            Destroy(sender.gameObject);
                        };
                    }
                    else
                    {
                        tiles[0].OnTargetReached += delegate(Tile sender)
                        {     
                            Destroy(sender.gameObject);
                        };
                    }
                }
            }
            else
            {
                NotifyTileBlocked(tiles.FirstOrDefault(t => t.IsInside(_character.transform.position)));
            }
        }
    }
}
