/*
 * Gives newly constructed setting objects defaults of unit volume, pitch and Doppler level, and a
 * distance range from 1 to 500.
 */
using UnityEngine;

namespace AudioManager.Settings
{
    public partial class AudioSourceSetting : ScriptableObject
    {
        public AudioSourceSetting()
        {
            volume = 1;
            pitch = 1;
            dopplerLevel = 1;
            minDistance = 1;
            maxDistance = 500;
        }
    }
}
