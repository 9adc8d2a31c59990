/*
 * Writes a 16-bit PCM WAV file holding a 440 Hz sine at the given rate, channel count, length and
 * amplitude (1 is full scale), with the same sample on every channel, and returns the path so
 * calls can be nested.
 */
using System;
using System.IO;
using NAudio.Wave;

namespace BackEnd.Tests
{
    /// <summary>
    /// Fichiers WAV de test : une sinusoïde 16 bits
    /// </summary>
    public static class Audio
    {
        public static string Sinus(string fichier, int frequence = 44100, int voies = 2, double secondes = 2, double amplitude = 0.5)
        {
            using (WaveFileWriter writer = new WaveFileWriter(fichier, new WaveFormat(frequence, 16, voies)))
            {
                // The frame count is truncated, so 44100 Hz × 2 s gives 88 200 frames.
                int total = (int)(frequence * secondes);
                for (int i = 0; i < total; i++)
                    for (int v = 0; v < voies; v++)
                        writer.WriteSample((float)(amplitude * Math.Sin(2 * Math.PI * 440 * i / frequence)));
            }
            return fichier;
        }
    }
}
