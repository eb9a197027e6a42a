/*
 * Serializable records for saved pod entries, each pairing an id with a version string;
 * PodInfoDataSet wraps them in a list.
 */
using System;
using System.Collections.Generic;
using Launcher.Scripts.Saving.Model;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Saving
{
    [Serializable]
    public class PodInfoDataSet
    {
        public List<PodInfo> podsInfo = new List<PodInfo>();
    }

    [Serializable]
    public class PodInfo : ISaveModel
    {
        public int id;
        public string version;
        
        /// <summary>
        /// Overwrites both fields of an existing target instead of allocating a new one.
        /// </summary>
        public void CopyTo(PodInfo target)
        {
            target.id = id;
            target.version = version;
        }

        public override string ToString() => $"id: {id}, version: {version}";
        
        public static PodInfo Create(int id, string version) => new PodInfo
        {
            id = id,
            version = version
        };
    }
}
