/*
 * In-game pause and game-over menu. It hides itself at Start and is shown either by Pause or, when
 * ShowOnGameover is set, by the character's death event; both freeze time and disable player
 * input. Every leaving action restores time first and passes its continuation to an
 * InterstitialHelper, which decides when that continuation runs. The continuations unpause, reload
 * the current level, open the main menu or open stage selection.
 */
using System;
using IxveRio.EgoProtocol.Ads;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
namespace IxveRio.EgoProtocol {
  public class IngameMenu :
  MonoBehaviour {
    private PlayerInputManager _input;
    private CanvasGroup _canvasGroup;

    public bool ShowOnGameover;

    private CharacterAI _character;

    private StageEngine _engine;
    private SoundPlayer _soundPlayer;
    
    private AdManager _adManager;
    private InterstitialHelper _helper;


    private void PlayButtonClick() {
      if (_soundPlayer != null) {
        _soundPlayer.PlayClip("btnLo");
      }
    }

    /// <summary>
    /// Found in Awake so the helper exists before Start and before any button can be pressed.
    /// </summary>
    private void Awake() {
      _soundPlayer = FindObjectOfType<SoundPlayer>();
      _adManager = FindObjectOfType<AdManager>();
      _helper = new InterstitialHelper("AdCounterPlayerDeaths",5, _adManager);
    }

    void Start() {
      _engine = FindObjectOfType<StageEngine>();
      _input = FindObjectOfType<PlayerInputManager>();
      _canvasGroup = GetComponent<CanvasGroup>();

      _canvasGroup.alpha = 1f;

      // Start runs only once, so the death subscription below is made once even though Pause and
      // ShowGameOver reactivate the object later.
      gameObject.SetActive(false);
      _character = FindObjectOfType<CharacterAI>();

      if (ShowOnGameover) {
        _character.OnCharacterDead += (s, e) => ShowGameOver();
      }
    }

    private void ShowGameOver() {
      Time.timeScale = 0;
      _input.Enabled = false;
      gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs the given action immediately on the calling thread.
    /// </summary>
    public void UnityAd(Action action) {
      action();
    }

    public void Pause() {
      // Ignored before the stage has started and once the character is dead.
      if (_engine.GameStarted && !_character.IsDead) {
        Time.timeScale = 0;
        _input.Enabled = false;
        gameObject.SetActive(true);
      }
    }

    public void Unpause() {
      Time.timeScale = 1;
      // timeScale is set here and again in PostUnpause, because the continuation may run later
      // through the helper.
      _helper.RouteInterstitial(PostUnpause);
    }

    private void PostUnpause() {
      Time.timeScale = 1;
      _input.Enabled = true;
      gameObject.SetActive(false);
      PlayButtonClick();
    }

    public void Restart() {
      Time.timeScale = 1;
      _helper.RouteInterstitial(() => {
        PlayerPrefs.SetString("ShowIntroSplash","false");
        PlayButtonClick();
        Application.LoadLevel(Application.loadedLevelName);
      });
      
    }

    public void Quit() {
      Time.timeScale = 1;
      _helper.RouteInterstitial(() => {
        Time.timeScale = 1;
        PlayButtonClick();
        Application.LoadLevel("Main menu");
      });
    }

    public void SwitchActionButtonPosition() {
      PlayButtonClick();
      var s = FindObjectOfType<PanelSwitcher>();
      s.SwitchPanels();
    }

    public void Stages() {
      Time.timeScale = 1;
      
      _helper.RouteInterstitial(() => {
        PlayButtonClick();
        Application.LoadLevel("Select stage");
      });
    }
  }
}
