/*
 * Context action button whose label follows the tile the character stands on. StageEngine's
 * tile-change event stores the tile and its action and shows or hides the button. A tap inside a
 * fixed rectangle below the button raises OnPush when visible, then PostPush updates the label or
 * hides the button; on a hidden button a tap only plays an error clip. Ammo changes can re-show
 * the button on a shoot tile, and the character's dying event stops taps entirely.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace IxveRio.EgoProtocol {
  public class NewActionButton : MonoBehaviour {
    public Sprite GoSprite;
    public Sprite HaltSprite;
    public Sprite ShootSprite;
    public Sprite JumpSprite;
    public Sprite ButtonOnSprite;
    public Sprite ButtonOffSprite;

    public SpriteRenderer Frame;
    public SpriteRenderer TextSprite;
    public SpriteRenderer Arrow;
    public SpriteRenderer Button;

    public Animator ButtonAnimator;

    private TileAction _currentAction;

    private CharacterAI _character;
    private StageEngine _engine;
    
    private bool _goPressed;

    public event EventHandler OnPush;

    private Tile _currentTile;

    private PlayerInputManager _input;

    private bool _isVisible = true;

    void Start() {
      _input = FindObjectOfType<PlayerInputManager>();
      _input.OnTap += HandleOnTap;

      // Start is kept until the first tile change; because it is not Shoot, the ammo handler never
      // reads the still-null _currentTile.
      _currentAction = TileAction.Start;
      _character = FindObjectOfType<CharacterAI>();
      _character.OnAmmoCountChanged += HandleOnAmmoCountChanged;
      _character.OnCharacterDying += _character_OnCharacterDying;

      _engine = FindObjectOfType<StageEngine>();
      _engine.OnCharacterTileChanged += HandleOnCharacterTileChanged;
    }

    private void _character_OnCharacterDying(object sender, EventArgs e) {
      _input.OnTap -= HandleOnTap;
    }

    private void HandleOnAmmoCountChanged(object sender, EventArgs e) {
      // Picking up ammo on a shoot tile reactivates the button while the tile has a target.
      if (_currentAction == TileAction.Shoot && _character.AmmoCount > 0 && TileHasShootingTarget(_currentTile)) {
        Activate();
      }
    }

    private bool TileHasShootingTarget(Tile tile) {
      // Scans every GameObject in the scene on each call; a target counts only if it lies inside
      // the tile and is not Destroyed.
      foreach (var shootable in GetShootableObjects()) {
        if (tile.IsInside(((MonoBehaviour) shootable).transform.position) && !shootable.Destroyed) {
          return true;
        }
      }
      return false;
    }

    private IEnumerable<IShootable> GetShootableObjects() {
      var gameObjects = FindObjectsOfType<GameObject>();
      foreach (var g in gameObjects) {
        // Only the first MonoBehaviour on each object is tested, so an IShootable that is not that
        // first component is not found.
        if (g.GetComponent<MonoBehaviour>() is IShootable) {
          yield return g.GetComponent<MonoBehaviour>() as IShootable;
        }
      }
    }
    private void HandleOnCharacterTileChanged(object sender, TileEventArgs e) {
      _currentTile = e.CurrentTile;
      _currentAction = e.CurrentTile.ActionType;
      switch (_currentAction) {
        case TileAction.Nothing:
          Deactivate();
          break;
        case TileAction.Start:
          // Go is offered only the first time a start tile is reached; later visits hide the
          // button.
          if (!_goPressed) {
            SetSprite(GoSprite);
                        Activate();
            _goPressed = true;
          } else {
            Deactivate();
          }
          break;
        case TileAction.Halt:
          SetSprite(HaltSprite);
          Activate();
          break;
        case TileAction.Jump:
          SetSprite(JumpSprite);
          Activate();
          break;
        case TileAction.Shoot:
          SetSprite(ShootSprite);
          // The Shoot label is always set, but the button is active only with ammo left and a live
          // target on this tile.
          if (_character.AmmoCount > 0 && TileHasShootingTarget(_currentTile)) {
            Activate();
          } else {
            Deactivate();
          }
          _isVisible = true;
          break;
      }
    }

    private void PostPush() {
      switch (_currentAction) {
        case TileAction.Start:
          Deactivate();
          break;
        case TileAction.Halt:
          // NotifyPush runs before PostPush, so IsHalting already reflects what push subscribers
          // did; the label then offers Go while halting and Halt otherwise.
          if (_character.IsHalting) {
            SetSprite(GoSprite);
          } else {
            SetSprite(HaltSprite);
          }
          break;
        case TileAction.Shoot:
          // After a shot, running out of ammo or losing the last live target on the tile hides the
          // button.
          if (_character.AmmoCount == 0 || !TileHasShootingTarget(_currentTile)) {
            Deactivate();
            _isVisible = true;
          }
          break;
      }
    }

    private void Activate() {
      TextSprite.gameObject.SetActive(true);
      Arrow.gameObject.SetActive(true);
      Frame.gameObject.SetActive(true);
      // The opposite trigger is reset so a pending Hide cannot fire after Show; Deactivate does
      // the reverse.
      ButtonAnimator.ResetTrigger("Hide");
      ButtonAnimator.SetTrigger("Show");
      _isVisible = true;
    }

    private void Deactivate() {
      TextSprite.gameObject.SetActive(false);
      Arrow.gameObject.SetActive(false);
      Frame.gameObject.SetActive(false);
      ButtonAnimator.ResetTrigger("Show");
      ButtonAnimator.SetTrigger("Hide");
      _isVisible = false;
    }

    private void SetSprite(Sprite sprite) {
      TextSprite.sprite = sprite;
    }
    
    private void HandleOnTap(object sender, TouchEventArgs e) {
      // Taps outside the rectangle do nothing; inside it, only a visible button pushes.
      if (_isVisible && IsInside(e.TouchEndPosition)) {
        if (_engine.SoundPlayer != null) {
          _engine.SoundPlayer.PlayClip("btnHi");
        }
        ButtonAnimator.SetTrigger("Click");
        NotifyPush();
        PostPush();
      } else if(!_isVisible && IsInside(e.TouchEndPosition)) {
        if (_engine.SoundPlayer != null) {
          _engine.SoundPlayer.PlayClip("btnErr");
        }
      }
    }

    private void NotifyPush() {
      var handler = OnPush;
      if (handler != null) handler(this, EventArgs.Empty);
    }

    private bool IsInside(Vector2 v) {
      // A rectangle 6 wide and 8 tall, centred on the button's x and lying 3 to 11 below it. For a
      // button at (16, 8) it spans x 13 to 19 and y -3 to 5.
      return v.x >= transform.position.x - 3f &&
             v.x <= transform.position.x + 3f &&
             v.y >= transform.position.y - 11f &&
             v.y <= transform.position.y - 3f;
    }
  }
}
