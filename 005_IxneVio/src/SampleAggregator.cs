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
    }
}
