using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;

namespace WeldaZa
{
    // Bellekte üretilen kısa tonlar (WAV) ve SoundPlayer ile çalma
    internal static class Audio
    {
        /// <summary>
        /// Sample rate in Hz. The WAV header and every time value in Wav are derived from it, so
        /// changing it changes both consistently.
        /// </summary>
        const int Rate = 22050;
        static readonly Dictionary<string, byte[]> cues = new Dictionary<string, byte[]>();

        public static void Init()
        {
            cues["start"] = Wav(new[] { 523.0, 659.0, 784.0 }, 0.09);
            cues["done"] = Wav(new[] { 784.0, 659.0, 1047.0 }, 0.12);
            cues["click"] = Wav(new[] { 1400.0 }, 0.025);
        }

        // her frekans için dur saniyelik, sönümlü sinüs tonu
        static byte[] Wav(double[] freqs, double dur)
        {
            // per is the number of samples for each tone, and n is the total across all tones. For
            // example, 22050 * 0.09 gives 1984 samples per tone, so three tones give 5952 samples.
            int per = (int)(Rate * dur), n = per * freqs.Length;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The RIFF size is 36 header bytes plus the data bytes. Each sample takes 2 bytes
            // because the output is 16-bit mono.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            // The byte rate is Rate * 2 and the block align is 2, both because of one 16-bit
            // channel.
            w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
            for (int i = 0; i < n; i++)
            {
                // t restarts at each tone, and env falls linearly from 1 toward 0 within each
                // tone, so every tone fades out on its own.
                double t = (double)(i % per) / Rate, env = 1.0 - (double)(i % per) / per;
                w.Write((short)(Math.Sin(2 * Math.PI * freqs[i / per] * t) * env * 12000));
            }
            return ms.ToArray();
        }

        // volume: yüzde; örnekler bu oranda ölçeklenir
        public static void Play(string name, int volume)
        {
            try
            {
                byte[] src;
                lock (cues) if (!cues.TryGetValue(name, out src)) return;
                // Scaling works on a copy so the stored cue keeps full volume for later calls.
                var b = (byte[])src.Clone();
                // Starts at 44, the end of the fixed header that Wav writes. Samples are
                // little-endian 16-bit pairs.
                for (int i = 44; i + 1 < b.Length; i += 2)
                {
                    // Volume is clamped to 0..100 before scaling, so out-of-range values cannot
                    // amplify or invert the samples.
                    short s = (short)(BitConverter.ToInt16(b, i) * Math.Max(0, Math.Min(100, volume)) / 100);
                    b[i] = (byte)s; b[i + 1] = (byte)(s >> 8);
                }
                new SoundPlayer(new MemoryStream(b)).Play();
            }
            catch { }
        }

        public static void Click() { Play("click", 25); }

        public static void Shutdown() { lock (cues) cues.Clear(); }
    }
}
