/*
 * Subclasses TextMeshProUGUI without adding members, giving the project its own TextMeshPro type.
 */
using TMPro;

namespace Fenranor.Infrastructure.UI
{
    /// <summary>
    /// Subclasses TextMeshProUGUI without adding members, giving the project its own text type.
    /// </summary>
    public class FNTextMeshProGUI : TextMeshProUGUI
    {
    }
}
