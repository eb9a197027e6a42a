using UnityEngine;

namespace Fenranor.Components.Widget.Banner
{
    /// <summary>
    /// Empty component with no behaviour of its own.
    /// </summary>
    public class BannerView : MonoBehaviour
    {
    }
}
