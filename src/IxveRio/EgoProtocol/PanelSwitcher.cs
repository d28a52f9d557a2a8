/*
 * Start applies the saved choice: on first run it stores "False", and a stored "True" causes one
 * switch away from the authored layout. Each switch moves the button and the panel between two
 * fixed world positions and saves whether the button ended up right of the panel.
 */
using UnityEngine;
namespace IxveRio.EgoProtocol {

  /// <summary>
  /// Переключает интерфейсные участки игровой сцены - информационный на левый или правый и игровую кнопку - на правую или левую сторону, а также сохраняет это положение.
  /// </summary>
  public class PanelSwitcher : MonoBehaviour {
    public RectTransform InfoPanel;
    public Transform ActionBtn;

    private Vector3 _actionBtnLeftPosition = new Vector3(-16, 0, -1);
    private Vector3 _actionBtnRightPosition = new Vector3(16, 8, -1);

    private Vector3 _infoPanelLeftPosition = new Vector3(-16, -4, 0);
    private Vector3 _infoPanelRightPosition = new Vector3(16, 4, 0);

    void Start() {
      if (!PlayerPrefs.HasKey("PanelsSwitched")) {
        PlayerPrefs.SetString("PanelsSwitched", "False");
        PlayerPrefs.Save();
      } else if (PlayerPrefs.GetString("PanelsSwitched") == "True") {
        SwitchPanels();
      }
    }

    public void SwitchPanels() {
      // Only an exact match with the left preset sends an object right; from anywhere else it goes
      // to the left preset. The panel follows the same rule.
      if (ActionBtn.position == _actionBtnLeftPosition) {
        ActionBtn.position = _actionBtnRightPosition;
      } else {
        ActionBtn.position = _actionBtnLeftPosition;
      }

      if (InfoPanel.position == _infoPanelLeftPosition) {
        InfoPanel.position = _infoPanelRightPosition;
      } else {
        InfoPanel.position = _infoPanelLeftPosition;
      }

      // For example, a button at x 16 and a panel at x -16 saves "True", and the reverse saves
      // "False".
      PlayerPrefs.SetString("PanelsSwitched", ActionBtn.position.x < InfoPanel.position.x ? "False" : "True");
      PlayerPrefs.Save();
    }

    void Update() {
      if (Input.GetKeyDown(KeyCode.B)) {
        SwitchPanels();
      }
    }
  }
}
