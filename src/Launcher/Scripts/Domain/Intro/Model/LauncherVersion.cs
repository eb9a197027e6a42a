/*
 * Holds one launcher release record and a generic list wrapper; IntroMain compares version, shows
 * code, opens url and configures Addressables from addressable.
 */
using System;
using System.Collections.Generic;

namespace Launcher.Scripts.Domain.Intro.Model
{
    [Serializable]
    public class LauncherVersion
    {
        public string version;
        public int code;
        public string url;
        public string addressable;
        public string platform;
    }

    public class LauncherVersionList<T>
    {
        public int defaultAppId;

        public List<T> launcher;
    }
}
