/*
 * Shows or hides a news panel by moving its transform: the local origin shows it and
 * Constants.HidePosition parks it away. Start wires the close button to hiding and shows the panel
 * once.
 */
using Launcher.Utils;
using Fenranor.CUI.Views;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.News
{
    public class NewsHandler : UIPanel
    {
        #region UI Fields

        [SerializeField] private Button btnClose;
        
        #endregion
        
        #region Unity Lifecycle

        private void Start()
        {
            btnClose.onClick.AddListener(DoHide);
            DoShow();
        }

        #endregion
       
        #region Public Methods

        public void DoShow()
        {
            transform.localPosition = Vector3.zero;
        }

        public void DoHide()
        {
            transform.localPosition = Constants.HidePosition;
        }

        #endregion
    }
}
