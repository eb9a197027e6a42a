/*
 * Message‑only dialog view; it adds nothing to the DialogView base.
 */
using Launcher.Scripts.DialogSystem.Dialog.Views.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.DialogSystem.Dialog.Views
{
    public class DialogView1 : DialogView
    {
    }
}
