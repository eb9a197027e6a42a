/*
 * Subclasses Unity UI Button without adding members, giving the project its own Button type.
 */
using UnityEngine.UI;

namespace Fenranor.Infrastructure.UI
{
    public class FNButton : Button
    {
    }
}
