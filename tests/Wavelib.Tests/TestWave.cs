/*
 * Builds RIFF wave files byte by byte for tests. Chunk writes an id, a 32-bit length and the body,
 * with a pad byte after an odd body, and the other helpers fill in bodies for the usual chunks
 * through it. File joins finished chunks under a RIFF header in a new temporary file, whose path
 * tests hand to bwWaveFile. Save writes a wave back to another temporary path.
 */
using System;
using System.IO;
using System.Text;

namespace Wavelib.Tests
{
    /// <summary>Builds small wave files chunk by chunk.</summary>
    static class TestWave
    {
        public static byte[] Chunk(string id, Action<BinaryWriter> body)
        {
            // The body goes to its own stream first so its length is known before the header is
            // written. The pad byte is not counted, so a 3-byte body gives length 3 and 12 bytes
            // in all.
            MemoryStream b = new MemoryStream();
            BinaryWriter w = new BinaryWriter(b);
            body(w);
            MemoryStream m = new MemoryStream();
            BinaryWriter o = new BinaryWriter(m);
            o.Write(Encoding.ASCII.GetBytes(id));
            o.Write((int)b.Length);
            o.Write(b.ToArray());
            if (b.Length % 2 != 0)
                o.Write((byte)0);
            return m.ToArray();
        }

        public static byte[] Fmt(ushort code, ushort channels, uint rate, ushort bits)
        {
            // Byte rate and block align are derived, e.g. 8000 Hz mono 16-bit gives 16000 bytes a
            // second and 2 bytes a frame.
            return Chunk("fmt ", w => { w.Write(code); w.Write(channels); w.Write(rate); w.Write(rate * channels * bits / 8); w.Write((ushort)(channels * bits / 8)); w.Write(bits); });
        }

        public static byte[] Data16(params short[] samples)
        {
            return Chunk("data", w => { foreach (short s in samples) w.Write(s); });
        }

        public static byte[] Smpl(uint loopStart, uint loopEnd)
        {
            return Chunk("smpl", w =>
            {
                // The header ends with a loop count of 1 and a sampler data size of 4. One 24-byte
                // loop and 4 trailing bytes follow, so the body is 36 + 24 + 4 = 64 bytes.
                foreach (uint v in new uint[] { 1, 2, 22675, 60, 0, 0, 0, 1, 4 }) w.Write(v);
                foreach (uint v in new uint[] { 0, 0, loopStart, loopEnd, 0, 0 }) w.Write(v);
                w.Write(new byte[] { 9, 8, 7, 6 });
            });
        }

        public static byte[] Cue(params uint[] idAndOffset)
        {
            return Chunk("cue ", w =>
            {
                w.Write(idAndOffset.Length / 2);
                for (int i = 0; i < idAndOffset.Length; i += 2)
                {
                    w.Write(idAndOffset[i]); w.Write(idAndOffset[i + 1]); w.Write(Encoding.ASCII.GetBytes("data"));
                    // Each 24-byte point stores the offset twice, as its position and as its
                    // sample offset, with zero chunk and block starts.
                    w.Write(0); w.Write(0); w.Write(idAndOffset[i + 1]);
                }
            });
        }

        public static string File(params byte[][] chunks)
        {
            return File("RIFF", "WAVE", chunks);
        }

        public static string File(string riff, string wave, params byte[][] chunks)
        {
            MemoryStream m = new MemoryStream();
            foreach (byte[] c in chunks)
                m.Write(c, 0, c.Length);
            string path = Path.GetTempFileName();
            using (BinaryWriter w = new BinaryWriter(System.IO.File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes(riff));
                // The RIFF size counts the 4-byte form type as well as the chunks.
                w.Write((int)m.Length + 4);
                w.Write(Encoding.ASCII.GetBytes(wave));
                w.Write(m.ToArray());
            }
            return path;
        }

        public static string Save(bwWaveFile wave)
        {
            string path = Path.GetTempFileName();
            wave.Save(path);
            return path;
        }
    }
}
