/*
 * ScriptableObject asset, created from the asset menu, that holds the pod list and a default pod
 * id behind read‑only properties. PodsDataset returns the list itself, so callers can change its
 * contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Launcher.Scripts.Dataset
{
    [CreateAssetMenu(fileName = "PodDataProvider", menuName = "ScriptableObjects/ZALRORA/PodDatasetProvider", order = 1)]
    public class PodDatasetProvider : ScriptableObject
    {
        [Header("預設應用程式編號，用來決定預設啟動的應用程式")]
        [Tooltip("預設編號，初始化完成後會選取此 pod")]
        [SerializeField]
        private int defaultPodId;

        [SerializeField] private List<PodDataset> podsDataset;

        public int DefaultPodId => defaultPodId;

        public List<PodDataset> PodsDataset => podsDataset;
    }
}
