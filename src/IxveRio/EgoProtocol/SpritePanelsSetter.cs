/*
 * Sets the left and right panel sprites once at Start from the mechanics type of the scene's
 * StageEngine. Each mechanics type has its own Set pair assigned in the inspector, and an unlisted
 * type leaves the sprites unchanged.
 */
using UnityEngine;
namespace IxveRio.EgoProtocol {
  public class SpritePanelsSetter : MonoBehaviour {
    public SpriteRenderer LeftPanel;
    public SpriteRenderer RightPanel;

    /// <summary>
    /// Serializable so each left/right pair can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class Set {
      public Sprite Left;
      public Sprite Right;
    }

    public Set Columns;
    public Set Cross;
    public Set Swapper;
    public Set MissingTile;

    void Start() {
      var engine = FindObjectOfType<StageEngine>();
      switch (engine.Mechanics) {
        case MechanicsType.Columns:
          LeftPanel.sprite = Columns.Left;
          RightPanel.sprite = Columns.Right;
          break;
        case MechanicsType.Cross:
          LeftPanel.sprite = Cross.Left;
          RightPanel.sprite = Cross.Right;
          break;
        case MechanicsType.Swapper:
          LeftPanel.sprite = Swapper.Left;
          RightPanel.sprite = Swapper.Right;
          break;
        case MechanicsType.MissingTile:
          LeftPanel.sprite = MissingTile.Left;
          RightPanel.sprite = MissingTile.Right;
          break;
      }
    }
  }
}
