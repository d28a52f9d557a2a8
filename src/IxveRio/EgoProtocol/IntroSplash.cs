/*
 * Pre-stage splash. Init fills the title, target time and coin count, plus a hint image and label
 * chosen by the stage's mechanics type. Play raises OnPlayClicked and then hides the splash, and
 * Quit loads the stage-selection scene. Both buttons play the same click clip when a SoundPlayer
 * exists in the scene.
 */
using System;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol {
  public class IntroSplash : MonoBehaviour {
    public event EventHandler OnPlayClicked;
    public Text Title;
    public Text MechanicsTypeName;
    public Text TimeText;
    public Text CoinText;
    public Image HintImage;

    public Sprite ColumnsSprite;
    public Sprite CrossSprite;
    public Sprite SwapperSprite;
    public Sprite MissingTileSprite;

    private SoundPlayer _soundPlayer;

    private void Awake() {
      _soundPlayer = FindObjectOfType<SoundPlayer>();
    }

    public void Init(Stage stage) {
      Title.text = stage.Title;
      TimeText.text = stage.TargetTime.ToString();
      CoinText.text = stage.TotalCoins.ToString();

      // A mechanics type not listed here keeps whatever sprite and label were there before.
      switch (stage.MechanicsType) {
        case MechanicsType.Columns:
          HintImage.sprite = ColumnsSprite;
          MechanicsTypeName.text = "move columns";
          break;
        case MechanicsType.Cross:
          HintImage.sprite = CrossSprite;
          MechanicsTypeName.text = "move rows & columns";
          break;
        case MechanicsType.Swapper:
          HintImage.sprite = SwapperSprite;
          MechanicsTypeName.text = "swap adjacent tiles";
          break;
        case MechanicsType.MissingTile:
          HintImage.sprite = MissingTileSprite;
          MechanicsTypeName.text = "move tile to free slot";
          break;
      }
    }

    public void Play() {
      if (_soundPlayer != null) {
        _soundPlayer.PlayClip("btnLo");
      }
      // Copying the delegate to a local means the null check and the call use the same subscriber
      // list.
      var handler = OnPlayClicked;
      if (handler != null) handler(this, EventArgs.Empty);
      // The splash is hidden only after subscribers have run, so they handle the click while it is
      // still active.
      gameObject.SetActive(false);
    }

    public void Quit() {
      if (_soundPlayer != null) {
        _soundPlayer.PlayClip("btnLo");
      }

      Application.LoadLevel("Select stage");
      
    }
  }
}
