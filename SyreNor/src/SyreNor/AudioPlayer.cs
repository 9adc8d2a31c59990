using System;

namespace SyreNor
{
    /// <summary>
    /// Lecteur audio unique de l'application
    /// </summary>
    public class AudioPlayer : IDisposable
    {
        private static AudioPlayer _instance;

        private AudioPlayer()
        {
        }

        /// <summary>
        /// Creates the player on first call. After Dispose, the next call creates a new one.
        /// </summary>
        public static AudioPlayer getInstance()
        {
            if (_instance == null)
                _instance = new AudioPlayer();
            return _instance;
        }

        /// <summary>
        /// Libère le lecteur (et les fichiers qu'il tient ouverts)
        /// </summary>
        public void Dispose()
        {
            _instance = null;
        }
    }
}
