/*
 * Hide deactivates this object and the Outside object together.
 */
using UnityEngine;
namespace IxveRio.EgoProtocol {
  public class SwitchCrosshair : MonoBehaviour {
    public GameObject Outside;

    public void Hide() {
      gameObject.SetActive(false);
      Outside.gameObject.SetActive(false);
    }
  }
}
