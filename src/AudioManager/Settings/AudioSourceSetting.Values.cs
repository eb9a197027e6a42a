namespace AudioManager.Settings
{
    public partial class AudioSourceSetting
    {
        /// <summary>
        /// Public fields so Unity serializes them with the rest of the class.
        /// </summary>
        public float volume;
        public float pitch;
        public float dopplerLevel;
        public float minDistance;
        public float maxDistance;
    }
}
