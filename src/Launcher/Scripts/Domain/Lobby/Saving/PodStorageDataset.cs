using Launcher.Scripts.Saving;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Saving
{
    public class PodStorageDataset
    {
        private const string Key = "Launcher.Scripts.Saving.PodInfoDataSet";

        private readonly PodInfoDataSet _dataSet;

        public PodStorageDataset()
        {
            if (!SaveManager.TryGet(Key, out _dataSet))
            {
                _dataSet = new PodInfoDataSet();
            }
        }

        public PodInfo Get(int appId)
        {
            return Find(appId) ?? PodInfo.Create(appId, "");
        }

        public void Save(PodInfo podInfo)
        {
            var stored = Find(podInfo.id);
            if (stored == null)
            {
                stored = new PodInfo();
                _dataSet.podsInfo.Add(stored);
            }

            podInfo.CopyTo(stored);
            Write();
        }

        public void Remove(int appId)
        {
            _dataSet.podsInfo.RemoveAll(e => e.id == appId);
            Write();
        }

        private PodInfo Find(int appId)
        {
            return _dataSet.podsInfo.Find(e => e.id == appId);
        }

        private void Write()
        {
            SaveManager.Set(Key, JsonUtility.ToJson(_dataSet));
        }
    }
}
