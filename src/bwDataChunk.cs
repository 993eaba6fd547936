using System;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// 'data' chunk holding the interleaved sample frames.
    /// </summary>
    public class bwDataChunk : IRiffChunk
    {
        public enum DataFormat
        {
            S16,
            F32,
            F64
        }

        public readonly byte[] RawData;
        public readonly UInt32 NumSamples;              //frames, that is samples a channel
        public readonly UInt32 NumChannels;
        public readonly float[][] ChannelData;          //normalised samples, one array a channel; null when not decoded

        /// <summary>
        /// This constructor will assemble a new chunk from interleaved sample bytes.
        /// </summary>
        public bwDataChunk(byte[] rawData, uint numSamples, uint numChannels, DataFormat format)
        {
            this.RawData = rawData;
            this.NumSamples = numSamples;
            this.NumChannels = numChannels;
            if (format == DataFormat.S16)
                this.ChannelData = Decode(false, 2);
            else
                this.ChannelData = Decode(true, format == DataFormat.F32 ? 4 : 8);
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="format">The file's format chunk, which says how the samples are stored</param>
        /// <param name="br">BinaryReader positioned at the start of the chunk body</param>
        /// <param name="length">Length of the chunk body</param>
        /// <param name="createFloatArray">Also decode the samples into ChannelData</param>
        public bwDataChunk(bwFormatChunk format, BinaryReader br, int length, bool createFloatArray)
        {
            this.RawData = br.ReadBytes(length);
            this.NumChannels = format.NumChannels;
            int bytesPerSample = format.SignificantBitsPerSample / 8;
            int frameSize = bytesPerSample * format.NumChannels;
            // A compressed format has no whole-byte frame, so no sample count can be worked out.
            if (frameSize != 0)
                this.NumSamples = (uint)(RawData.Length / frameSize);

            bool pcm = format.CompressionCode == 1 && bytesPerSample >= 1 && bytesPerSample <= 4;
            bool ieeeFloat = format.CompressionCode == 3 && (bytesPerSample == 4 || bytesPerSample == 8);
            if (createFloatArray && format.SignificantBitsPerSample % 8 == 0 && (pcm || ieeeFloat))
                this.ChannelData = Decode(ieeeFloat, bytesPerSample);
        }

        float[][] Decode(bool ieeeFloat, int bytesPerSample)
        {
            float[][] channels = new float[NumChannels][];
            for (int ch = 0; ch < NumChannels; ++ch)
                channels[ch] = new float[NumSamples];

            int pos = 0;
            for (int i = 0; i < NumSamples; ++i)
            {
                for (int ch = 0; ch < NumChannels; ++ch)
                {
                    channels[ch][i] = DecodeSample(pos, ieeeFloat, bytesPerSample);
                    pos += bytesPerSample;
                }
            }
            return channels;
        }

        float DecodeSample(int pos, bool ieeeFloat, int bytesPerSample)
        {
            if (ieeeFloat)
                return bytesPerSample == 4 ? BitConverter.ToSingle(RawData, pos) : (float)BitConverter.ToDouble(RawData, pos);

            switch (bytesPerSample)
            {
                case 1:
                    // 8-bit PCM is unsigned, centred on 128.
                    return (RawData[pos] - 128) / 128f;
                case 2:
                    return BitConverter.ToInt16(RawData, pos) / 32768f;
                case 3:
                    // Shift the three bytes into the top of an Int32 so the sign carries, then back.
                    return ((RawData[pos] << 8 | RawData[pos + 1] << 16 | RawData[pos + 2] << 24) >> 8) / 8388608f;
                default:
                    return BitConverter.ToInt32(RawData, pos) / 2147483648f;
            }
        }

        public void Serialise(BinaryWriter bw)
        {
            bw.Write(Encoding.ASCII.GetBytes("data"), 0, 4);
            bw.Write((UInt32)RawData.Length);
            bw.Write(RawData);
        }
    }
}
