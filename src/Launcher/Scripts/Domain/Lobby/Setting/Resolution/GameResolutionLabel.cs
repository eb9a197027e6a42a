/*
 * Stores a resolution set in the Inspector and exposes it read-only.
 */
using TMPro;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Setting.Resolution
{
    public class GameResolutionLabel : MonoBehaviour
    {
        [Tooltip("解悉度大小")] [SerializeField] private Vector2Int resolution;

        public Vector2Int Resolution => resolution;
    }
}
