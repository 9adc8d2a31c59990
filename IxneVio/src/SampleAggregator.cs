using System;
using NAudio.Wave;

namespace IxneVio
{
    /// <summary>
    /// Maximums de volume des voies gauche et droite sur une fenêtre d'échantillons
    /// </summary>
    public class SampleAggregator
    {
        private int _notificationCount;

        public SampleAggregator(int notificationCount)
        {
            _notificationCount = notificationCount;
        }

        public float LeftMaxVolume { get; private set; }

        public float RightMaxVolume { get; private set; }

        /// <summary>
        /// Reçoit un échantillon lu (évènement Sample de WaveChannel32) et garde les maximums de la fenêtre
        /// </summary>
        public void Add(object sender, SampleEventArgs e)
        {
            // Absolute values so negative swings count. The maxima only grow until Clear is
            // called.
            LeftMaxVolume = Math.Max(LeftMaxVolume, Math.Abs(e.Left));
            RightMaxVolume = Math.Max(RightMaxVolume, Math.Abs(e.Right));
        }

        /// <summary>
        /// Commence une nouvelle fenêtre
        /// </summary>
        public void Clear()
        {
            // Call this before each window, otherwise the maxima carry over from earlier windows.
            LeftMaxVolume = 0;
            RightMaxVolume = 0;
        }
    }
}
