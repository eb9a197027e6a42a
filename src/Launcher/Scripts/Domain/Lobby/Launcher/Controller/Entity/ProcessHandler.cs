/*
 * Tracks running processes by app id in a dictionary.
 */
using System.Collections.Generic;
using Launcher.Scripts.Tools;

namespace Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity
{
    public class ProcessHandler
    {
        private readonly Dictionary<int, PodProcess> _processes;

        public ProcessHandler()
        {
            _processes = new Dictionary<int, PodProcess>();
        }

        public void Add(int appId, PodProcess process)
        {
            // Throws if the app id is already tracked, so a finished process must be removed
            // before another is added.
            _processes.Add(appId, process);
        }

        public void Remove(int appId)
        {
            _processes.Remove(appId);
        }

        public bool Contains(int appId)
        {
            return _processes.ContainsKey(appId);
        }

        public PodProcess Get(int appId)
        {
            // Throws for an untracked id; check Contains first.
            return _processes[appId];
        }
    }
}
