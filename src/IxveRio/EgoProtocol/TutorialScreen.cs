using UnityEngine;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// One page of the tutorial; shown and hidden by activating its object.
    /// </summary>
    public class TutorialScreen : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
