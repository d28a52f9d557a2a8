/*
 * A MonoBehaviour with no members; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol {
  public class StageGUI : MonoBehaviour {
  }
}
