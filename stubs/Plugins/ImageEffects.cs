// Stand-in for Unity's standard image effects (BloomOptimized) and the social-platform namespace AdManager names.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser
    {
    }
}
