/*
 * Bubble view component whose only job is to write a message into its UI Text label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.DialogSystem.Bubble.Views
{
    public class PopView : MonoBehaviour
    {
        [SerializeField] private Text txtMessage;

        public void SetMessage(string value)
        {
            txtMessage.text = value;
        }
    }
}
