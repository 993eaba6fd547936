using System;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// 'fmt ' chunk describing how the samples in the 'data' chunk are stored.
    /// </summary>
    public class bwFormatChunk : IRiffChunk
    {
        public readonly UInt16 CompressionCode;
        public readonly UInt16 NumChannels;
        public readonly UInt32 SampleRate;
        public readonly UInt32 AverageBytesPerSecond;
        public readonly UInt16 BlockAlign;
        public readonly UInt16 SignificantBitsPerSample;
        public readonly byte[] ExtraFormatBytes;       //everything after the 16 standard bytes, extension size included

        /// <summary>
        /// This constructor will assemble a new chunk from provided parameters.
        /// </summary>
        public bwFormatChunk(ushort compressionCode, ushort numChannels, uint sampleRate, uint averageBytesPerSecond, ushort blockAlign, ushort significantBitsPerSample, byte[] extraFormatBytes)
        {
            this.CompressionCode = compressionCode;
            this.NumChannels = numChannels;
            this.SampleRate = sampleRate;
            this.AverageBytesPerSecond = averageBytesPerSecond;
            this.BlockAlign = blockAlign;
            this.SignificantBitsPerSample = significantBitsPerSample;
            this.ExtraFormatBytes = extraFormatBytes;
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk body</param>
        /// <param name="length">Length of the chunk body</param>
        public bwFormatChunk(BinaryReader br, int length)
        {
            this.CompressionCode = br.ReadUInt16();
            this.NumChannels = br.ReadUInt16();
            this.SampleRate = br.ReadUInt32();
            this.AverageBytesPerSecond = br.ReadUInt32();
            this.BlockAlign = br.ReadUInt16();
            this.SignificantBitsPerSample = br.ReadUInt16();
            this.ExtraFormatBytes = br.ReadBytes(length - 16);
        }

        public void Serialise(BinaryWriter bw)
        {
            bw.Write(Encoding.ASCII.GetBytes("fmt "), 0, 4);
            bw.Write((UInt32)(16 + ExtraFormatBytes.Length));
            bw.Write(CompressionCode);
            bw.Write(NumChannels);
            bw.Write(SampleRate);
            bw.Write(AverageBytesPerSecond);
            bw.Write(BlockAlign);
            bw.Write(SignificantBitsPerSample);
            bw.Write(ExtraFormatBytes);
        }
    }

    /// <summary>
    /// 'fmt ' chunk of an XMA file (compression tag 0x166).
    /// </summary>
    public class bwXMAFormatChunk : bwFormatChunk
    {
        public bwXMAFormatChunk(BinaryReader br, int length) : base(br, length)
        {
        }
    }
}
