/*
 * Runs one stage scene. Awake loads the stage chosen by the saved index, sets the background,
 * title and music, adds the mechanics component picked by Mechanics, and wires the input drags,
 * items and cannons to it. Play starts in steps: the story is confirmed, the intro splash is
 * shown, and after the play click input is enabled at 0.1 s and GameStarted is set at 0.15 s. Each
 * frame Update asks the mechanics which tile the character stands on. It raises tile changes,
 * shows action indicators and restarts a ten-second stuck check that can reveal the restart
 * button. Collecting the switch arms the exit, and reaching the exit saves the clear and loads the
 * clear scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using IxveRio.EgoProtocol.Ads;
using System;

namespace IxveRio.EgoProtocol
{
	public class StageEngine : MonoBehaviour
	{
		/// <summary>
		/// Raised from Update whenever the character's tile differs from the previous frame's. On
		/// the first frame the previous tile is null.
		/// </summary>
		public event EventHandler<TileEventArgs> OnCharacterTileChanged;
		public event EventHandler OnGameStart;

		public LayerMask TilesLayer;
		public MechanicsType Mechanics;
		public TileBlockedIndicator TileBlockedIndicator;
		public TileBlockedIndicator TileActionIndicator;
		public RectTransform PauseMenu;
		public RectTransform Loading;
		public Image HintImage;
		public Button RestartButton;
		public IntroSplash IntroSplash;
		public StorySplash StorySplash;
		public Text StageTitle;
		public Sprite ColumnsSrite;
		public Sprite CrossSprite;
		public Sprite SwapperSprite;
		public Sprite MissingTileSprite;
		public SoundPlayer SoundPlayer { get; private set; }
		public bool GameStarted { get; private set; }
		public Image DeckBackgroundImage;

		TileMechanicsBase _mechanics;
		PlayerInputManager _input;
		StageItem[] _items;
		Cannon[] _cannons;
		CharacterAI _character;
		/// <summary>
		/// The exit ends the stage only after this is set by the first Switch pickup.
		/// </summary>
		bool _switchCollected = false;
		NewActionButton _actionButton;
		bool _speedUp;
		bool _logCollected = false;
		/// <summary>
		/// The tile under the character on the previous Update. Comparing against it is how tile
		/// changes are detected.
		/// </summary>
		Tile _lastFrameTile = null;
		/// <summary>
		/// Tells Update whether _stuckChecker must be stopped before a new check starts.
		/// </summary>
		bool _stuckCheckerRunning;
		IEnumerator _stuckChecker;

		StageRepository _repository;
		public Stage CurrentStage { get; private set; }

		public Tile CurrentTile { get; private set; }
		public Tile PreviousTile { get; private set; }

		void PrepareAchievements()
		{
			AchievementManager.Init();
			AchievementManager.AchievementEarned += HandleAchievementEarned;
		}

		void Awake()
		{
			// Time scale is global and survives scene loads, so it is reset to 1 here. FixedUpdate
			// only applies speed-up while the scale is above 0.
			if(Time.timeScale != 1f)
			{
				Time.timeScale = 1f;
			}

			SoundPlayer = FindObjectOfType<SoundPlayer>();
			_repository = new StageRepository();
			// The stage and its world are both looked up from the same "CurrentIndex" string
			// stored in PlayerPrefs.
			CurrentStage = _repository.GetStage(PlayerPrefs.GetString("CurrentIndex"));
			DeckBackgroundImage.gameObject.SetActive(true);
			var world = _repository.GetWorld(PlayerPrefs.GetString("CurrentIndex")).ResourceFilename;
			DeckBackgroundImage.sprite = Resources.Load<Sprite>(world);
			StageTitle.text = CurrentStage.Title;
			PrepareAchievements();
			// The intro follows the story splash, which confirms at once when the stage has no
			// message.
			StorySplash.OnStoryConfirmed += HandleOnStoryConfirmed;
			// PrepareInput subscribes the mechanics' handlers, so PrepareMechanics must run before
			// it.
			PrepareMechanics();
			PrepareInput();
			PrepareStageItems();
			_character = FindObjectOfType<CharacterAI>();
			_actionButton = FindObjectOfType<NewActionButton>();
			if(_actionButton != null)
			{
				_actionButton.OnPush += HandleActionButtonPush;
			}

			if(SoundPlayer != null)
			{
				SoundPlayer.PlayBGM(CurrentStage.MusicTrack);
				SoundPlayer.StopClip("gameover");
			}

			var ad = FindObjectOfType<AdManager>();
			if(ad != null)
			{
				ad.HideBanner();
			}
		}

		void HandleAchievementEarned(object sender, AchievementEventArgs e)
		{
			var presenter = FindObjectOfType<AchievementPresenter>();
			// The presenter is looked up each time an achievement is earned.
			presenter.EnqueueAchievement(e.Achievement);
		}

		void OnDestroy()
		{
			// AchievementManager's event is static, so the handler is removed here to stop a
			// destroyed engine from being called.
			AchievementManager.AchievementEarned -= HandleAchievementEarned;
		}

		void HandleOnStoryConfirmed(object sender, EventArgs e)
		{
			StorySplash.gameObject.SetActive(false);
			PrepareIntroSplash();
		}

		public void SpeedUp()
		{
			_speedUp = true;
		}

		public void SpeedDown()
		{
			_speedUp = false;
		}

		public void HandleActionButtonPush(object sender, EventArgs e)
		{
			// The action is ignored while paused (time scale 0) and before LateGameStart has set
			// GameStarted.
			if(Time.timeScale > 0f && GameStarted == true)
			{
				_character.PerformTileAction(_mechanics.GetCharacterTile().ActionType);
			}
		}

		void HandleCollectedItem(StageItem sender)
		{
			// StageItem sets Exhausted on the sender after this handler returns, so each case runs
			// once per arming of the item.
			switch(sender.Type)
			{
				case ItemType.Gizmo:
					_character.GizmoCount++;
					sender.Exhausted = true;
					if(SoundPlayer != null)
					{
						SoundPlayer.PlayClip("gizmo");
					}
					break;
				case ItemType.Ammo:
					_character.AmmoCount++;
					if(SoundPlayer != null)
					{
						SoundPlayer.PlayClip("get_ammo");
					}
					AchievementManager.AmmoCollected++;
					break;
				case ItemType.StoryLog:
					_logCollected = true;
					AchievementManager.LogsCollected++;
					break;
				case ItemType.Switch:
					// Only the first switch pickup acts. It plays the Clear animation of the first
					// Exit item found and sets that exit's Exhausted to false, which re-arms an
					// exit that was touched earlier without effect.
					if(_switchCollected == false)
					{
						if(SoundPlayer != null)
						{
							SoundPlayer.PlayClip("switch");
						}
						_switchCollected = true;
						for(var i = 0; i < _items.Length; i++)
						{
							if(_items[i].Type == ItemType.Exit)
							{
								_items[i].Clear();
								_items[i].Exhausted = false;
								break;
							}
						}
					}
					break;
				case ItemType.Exit:
					// Without the switch, touching the exit does nothing here, yet StageItem still
					// marks it Exhausted. That is why the switch resets the exit's Exhausted.
					if(_switchCollected == true)
					{
						_character.ExitStage();
						// The normal speed is restored, so the scaled one-second Invoke below
						// lasts one real second.
						Time.timeScale = 1f;
						Time.fixedDeltaTime = 0.02f;
						_speedUp = false;
						Invoke("LoadStageClear", 1.0f);
					}
					break;
				case ItemType.Spikes:
					_character.Die();
					break;
			}
		}

		void LoadStageClear()
		{
			Loading.gameObject.SetActive(true);
			var timer = FindObjectOfType<TempTimer>();
			// Saves the clear with the timer value, the gizmo count and whether a story log was
			// taken.
			_repository.SetStageCleared(CurrentStage.Index, timer.CurrentTime, _character.GizmoCount, _logCollected);
			Application.LoadLevel("New Stage clear");
		}

		void PrepareMechanics()
		{
			// Each MechanicsType handled here adds its own component to this object. Cross maps to
			// RubikMechanics.
			switch(Mechanics)
			{
				case MechanicsType.Columns:
					_mechanics = gameObject.AddComponent<ColumnsMechanics>();
					break;
				case MechanicsType.Cross:
					_mechanics = gameObject.AddComponent<RubikMechanics>();
					break;
				case MechanicsType.MissingTile:
					_mechanics = gameObject.AddComponent<MissingTileMechanics>();
					break;
				case MechanicsType.Swapper:
					_mechanics = gameObject.AddComponent<SwapperMechanics>();
					break;
			}
			_mechanics.OnTileBlocked += HandleOnTileBlocked;
			_mechanics.TilesLayer = TilesLayer;
		}

		void PrepareInput()
		{
			_input = FindObjectOfType<PlayerInputManager>();
			_input.OnDragUp += _mechanics.HandleOnDragUp;
			_input.OnDragDown += _mechanics.HandleOnDragDown;
			_input.OnDragLeft += _mechanics.HandleOnDragLeft;
			_input.OnDragRight += _mechanics.HandleOnDragRight;
			_input.OnTap += _mechanics.HandleOnTap;
		}

		void PrepareStageItems()
		{
			_items = FindObjectsOfType<StageItem>();
			for(var i = 0; i < _items.Length; i++)
			{
				_items[i].OnCollectedItem += HandleCollectedItem;
			}
			_cannons = FindObjectsOfType<Cannon>();
			for(var i = 0; i < _cannons.Length; i++)
			{
				// The lambda reads _character when a cannon fires, so it may be assigned after
				// this loop in Awake.
				_cannons[i].OnPlayerHit += () => { _character.Die(); };
			}
		}

		void PrepareIntroSplash()
		{
			IntroSplash.gameObject.SetActive(true);
			// Input is enabled at 0.1 s, slightly before GameStarted is set at 0.15 s.
			IntroSplash.OnPlayClicked += (sender, e) =>
			{
				DeckBackgroundImage.GetComponent<Animator>().SetTrigger("Clear");
				_character.AppearOnStage();
				Invoke("LateGameStart", 0.15f);
				Invoke("LateInputEnable", 0.1f);
			};
			IntroSplash.Init(CurrentStage);
			// Only when the stored flag reads "false" is it switched to "true" and Play called
			// here. Any other value leaves the splash waiting for its own play click.
			if(PlayerPrefs.GetString("ShowIntroSplash") == "false")
			{
				PlayerPrefs.SetString("ShowIntroSplash", "true");
				IntroSplash.Play();
			}
		}

		void LateInputEnable()
		{
			_input.Enabled = true;
		}

		void LateGameStart()
		{
			// OnGameStart listeners run before GameStarted becomes true, so during their call the
			// action button is still ignored.
			DeckBackgroundImage.gameObject.SetActive(false);
			if(OnGameStart != null)
			{
				OnGameStart(this, EventArgs.Empty);
			}
			GameStarted = true;
		}

		void HandleOnTileBlocked(object sender, TileEventArgs e)
		{
			TileBlockedIndicator.Show(e.CurrentTile.transform.position.x, e.CurrentTile.transform.position.y);
		}

		void Update()
		{
			// A null tile means the character is on no tile, and Die is called on every frame
			// while that lasts.
			var suspectTile = _mechanics.GetCharacterTile();
			if(suspectTile == null)
			{
				_character.Die();
			}
			else
			{
				// The action indicator shows once, on arrival at a tile whose action is neither
				// Nothing nor Start.
				if(_lastFrameTile != suspectTile && suspectTile.ActionType != TileAction.Nothing && suspectTile.ActionType != TileAction.Start)
				{
					TileActionIndicator.Show(suspectTile.transform.position.x, suspectTile.transform.position.y);
				}

				if(_lastFrameTile != suspectTile)
				{
					NotifyCharacterTileChanged(suspectTile, _lastFrameTile);
				}

				// Each arrival at a new non-Start tile stops any running stuck check and starts a
				// fresh one for that tile.
				if(suspectTile != null && suspectTile != _lastFrameTile && suspectTile.ActionType != TileAction.Start)
				{
					if(_stuckCheckerRunning == true)
					{
						StopCoroutine(_stuckChecker);
					}
					_stuckChecker = CheckIfStuck(suspectTile);
					StartCoroutine(_stuckChecker);
				}
			}
			_lastFrameTile = suspectTile;
		}

		void NotifyCharacterTileChanged(Tile current, Tile previous)
		{
			if(OnCharacterTileChanged != null)
			{
				OnCharacterTileChanged(this, new TileEventArgs(current, previous));
			}
		}

		/// <summary>
		/// Hides the restart button, then polls each frame for up to 10 seconds of scaled time,
		/// stopping early if the character's tile changes. The button is shown only if the
		/// character is still on that tile. For example, entering a tile at t=3 and staying until
		/// t=13 shows it. With speed-up, 10 scaled seconds are 5 real seconds.
		/// </summary>
		IEnumerator CheckIfStuck(Tile suspectTile)
		{
			_stuckCheckerRunning = true;
			RestartButton.gameObject.SetActive(false);
			var time = Time.time;
			while(time + 10 > Time.time)
			{
				if(suspectTile != _mechanics.GetCharacterTile())
				{
					break;
				}
				yield return null;
			}
			var current = _mechanics.GetCharacterTile();
			// A null current tile fails the identity test first, so its Row is never read.
			if(current == suspectTile && current.Row == suspectTile.Row && current.Column == suspectTile.Column)
			{
				RestartButton.gameObject.SetActive(true);
			}
			_stuckCheckerRunning = false;
		}

		void FixedUpdate()
		{
			// Skipped while paused, so a time scale of 0 is not overwritten. Speed-up gives scale
			// 2 with a fixed step of 0.01, and normal speed gives scale 1 with a step of 0.02.
			if(Time.timeScale > 0)
			{
				Time.timeScale = _speedUp ? 2 : 1;
				Time.fixedDeltaTime = _speedUp ? 0.01f : 0.02f;
			}
		}
	}
}
