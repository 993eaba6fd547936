using System;
using System.Linq;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// 'fact' chunk with a generic wav file.
    /// <para>Not used for standard, unencoded audio.</para>
    /// </summary>
    public class bwFactChunk : IRiffChunk
    {
        public readonly UInt32 NumberSamples;           //required by spec
        public readonly UInt32 OverlapDelaySamples;     //optional by spec
        public readonly UInt32 EncoderDelaySamples;     //optional by spec

        /// <summary>
        /// This constructor will assemble a new chunk from provided parameters.
        /// </summary>
        /// <param name="NumberSamples">Number of samples in stream</param>
        /// <param name="OverlapDelaySamples">Number of additional samples to the stream due to overlap from block encoding</param>
        /// <param name="EncoderDelaySamples">Number of additional samples to the stream if embedded in a further encoded stream(i.e. MP3, AAC, etc.)</param>
        public bwFactChunk(UInt32 NumberSamples, UInt32 OverlapDelaySamples, UInt32 EncoderDelaySamples)
        {
            this.NumberSamples = NumberSamples;
            this.OverlapDelaySamples = OverlapDelaySamples;
            this.EncoderDelaySamples = EncoderDelaySamples;
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk length data</param>
        /// <param name="length">Length of the chunk to the </param>
        public bwFactChunk(System.IO.BinaryReader br, int length)
        {
            // Record where the chunk ends, so the stream always lands there whatever the fields
            // below consume.
            long expectedEndPosition = br.BaseStream.Position + length;

            // The sample count is read even when length is below 4.
            this.NumberSamples = br.ReadUInt32();
            // The optional counts are read only when the chunk length covers them. Otherwise they
            // stay zero; for example, length 8 leaves the encoder delay at zero.
            if (length >= 8)
                this.OverlapDelaySamples = br.ReadUInt32();
            if (length >= 12)
                this.EncoderDelaySamples = br.ReadUInt32();

            // Skip any bytes beyond the parsed fields, so the next chunk is read from its own
            // start.
            br.BaseStream.Position = expectedEndPosition;

        }

        public void Serialise(System.IO.BinaryWriter bw)
        {
            // Write the four-byte ASCII chunk identifier.
            bw.Write(System.Text.Encoding.ASCII.GetBytes("fact"), 0, 4);
            bw.Write(12);
            bw.Write(NumberSamples);
            bw.Write(OverlapDelaySamples);
            bw.Write(EncoderDelaySamples);
        }
    }
}
