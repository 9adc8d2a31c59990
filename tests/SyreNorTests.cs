/*
 * Checks that the speed-changing wave stream scales its reported length and sample rate by each
 * speed's factor, still gives stereo IEEE float output, and can still seek, change volume and read
 * at that speed. Each case writes a sine WAV file, opens it with NAudio's reader and wraps it
 * before changing the speed.
 */
using System.IO;
using NAudio.Wave;
using SyreNor;
using Xunit;

namespace BackEnd.Tests
{
    public class SyreNorTests
    {
        [Theory]
        [InlineData(Speeds.Vitesse0, 0.8f)]
        [InlineData(Speeds.Vitesse1, 0.9f)]
        [InlineData(Speeds.Vitesse2, 1.0f)]
        [InlineData(Speeds.Vitesse3, 1.2f)]
        [InlineData(Speeds.Vitesse4, 1.4f)]
        public void LectureAChaqueVitesse(Speeds vitesse, float facteur)
        {
            string fichier = Audio.Sinus(Path.Combine(AvecBase.DossierTemporaire(), "a.wav"), 16000, 1, 1);
            using (WaveFileReader lecteur = new WaveFileReader(fichier))
            {
                WaveChannel32Modified flux = new WaveChannel32Modified(lecteur);
                long longueur = flux.Length;
                flux.VitesseLecture = vitesse;
                Assert.Equal((long)(longueur * facteur), flux.Length);
                // At Vitesse3 the expected rate is (int)(16000 * 1.2) = 19200.
                Assert.Equal((int)(16000 * facteur), flux.WaveFormat.SampleRate);
                Assert.Equal(WaveFormatEncoding.IeeeFloat, flux.WaveFormat.Encoding);
                Assert.Equal(2, flux.WaveFormat.Channels);

                flux.Position = 8000;
                // The position set to 8000 may read back up to ten bytes lower.
                Assert.InRange(flux.Position, 7990, 8000);

                flux.Volume = 0.5f;
                Assert.Equal(0.5f, flux.Volume);
                Assert.Equal(400, flux.Read(new byte[400], 0, 400));
            }
        }
    }
}
