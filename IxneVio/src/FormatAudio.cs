using System;


namespace IxneVio
{
    /// <summary>
    /// Classe décrivant le format d'un fichier audio
    /// </summary>
    public class FormatAudio
    {
        #region Members

        // propriétés de base du format
        private string _metadata;
        private string _format;
        private int _frequence;
        private int _channels;
        private string _echSize;
        private int _bitrate;
        /// <summary>
        /// Stored exactly as supplied by the caller; it is not computed from the bitrate or the
        /// other fields.
        /// </summary>
        private TimeSpan _fileDuration;
        private string _input;

        // conmpléments d'information
        public bool bSature, bFaible, bBruit;
        #endregion


        /// <summary>
        /// Constructeur à partir d'un format (description hors flux xml)
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="format"></param>
        /// <param name="frequence"></param>
        /// <param name="channels"></param>
        /// <param name="echSize"></param>
        /// <param name="bitrate"></param>
        public FormatAudio(string metadata, string format, int frequence, int channels, string echSize, int bitrate, string input, TimeSpan fileDuration)
        {
            // No validation is done: null strings and zero or negative numbers are stored as given
            // and returned unchanged by the properties.
            _metadata = metadata;
            _format = format;
            _frequence = frequence;
            _channels = channels;
            _echSize = echSize;
            _bitrate = bitrate;
            _fileDuration = fileDuration;
            _input = input;
        }

        #region Properties

        /// <summary>
        /// All properties are read-only, so the format is fixed after construction; only the public
        /// bool flags can change later.
        /// </summary>
        public TimeSpan FileDuration
        { get { return _fileDuration; } }
        public string MetaData { get { return _metadata; } }
        public string Format { get { return _format; } }
        public string EchSize { get { return _echSize; } }
        public string InputFile { get { return _input; } }
        public int Frequence { get { return _frequence; } }
        public int Channels { get { return _channels; } }
        public int Bitrate { get { return _bitrate; } }
        #endregion
    }
}
