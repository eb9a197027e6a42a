/*
 * An empty MonoBehaviour for language handling.
 */
using UnityEngine;

namespace Launcher.Scripts.Language
{
    public class LanguageManager : MonoBehaviour
    {
         
    }
}
