using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// One loop of a 'smpl' chunk, in sample frames.
    /// </summary>
    public class SampleLoop
    {
        public UInt32 CuePointId;
        public UInt32 Type;
        public UInt32 Start;
        public UInt32 End;
        public UInt32 Fraction;
        public UInt32 PlayCount;
    }

    /// <summary>
    /// 'smpl' chunk holding the sampler settings and the loops of a wave.
    /// </summary>
    public class bwSampleChunk : IRiffChunk
    {
        public readonly UInt32 Manufacturer;
        public readonly UInt32 Product;
        public readonly UInt32 SamplePeriod;
        public readonly UInt32 MidiUnityNote;
        public readonly UInt32 MidiPitchFraction;
        public readonly UInt32 SmpteFormat;
        public readonly UInt32 SmpteOffset;
        public UInt32 SampleLoops;                      //the loop-count field, written as it is
        public readonly UInt32 SamplerDataSize;
        public readonly List<SampleLoop> Loops = new List<SampleLoop>();
        public readonly byte[] SamplerData = new byte[0];

        /// <summary>
        /// This constructor will assemble an empty chunk with no loops.
        /// </summary>
        public bwSampleChunk()
        {
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk body</param>
        /// <param name="length">Length of the chunk body</param>
        public bwSampleChunk(BinaryReader br, int length)
        {
            this.Manufacturer = br.ReadUInt32();
            this.Product = br.ReadUInt32();
            this.SamplePeriod = br.ReadUInt32();
            this.MidiUnityNote = br.ReadUInt32();
            this.MidiPitchFraction = br.ReadUInt32();
            this.SmpteFormat = br.ReadUInt32();
            this.SmpteOffset = br.ReadUInt32();
            this.SampleLoops = br.ReadUInt32();
            this.SamplerDataSize = br.ReadUInt32();

            for (int i = 0; i < SampleLoops; ++i)
            {
                SampleLoop loop = new SampleLoop();
                loop.CuePointId = br.ReadUInt32();
                loop.Type = br.ReadUInt32();
                loop.Start = br.ReadUInt32();
                loop.End = br.ReadUInt32();
                loop.Fraction = br.ReadUInt32();
                loop.PlayCount = br.ReadUInt32();
                Loops.Add(loop);
            }

            // The sampler data is whatever follows the loops in the chunk.
            this.SamplerData = br.ReadBytes(length - 36 - 24 * Loops.Count);
        }

        public void Serialise(BinaryWriter bw)
        {
            bw.Write(Encoding.ASCII.GetBytes("smpl"), 0, 4);
            bw.Write((UInt32)(36 + 24 * Loops.Count + SamplerData.Length));
            bw.Write(Manufacturer);
            bw.Write(Product);
            bw.Write(SamplePeriod);
            bw.Write(MidiUnityNote);
            bw.Write(MidiPitchFraction);
            bw.Write(SmpteFormat);
            bw.Write(SmpteOffset);
            bw.Write(SampleLoops);
            bw.Write(SamplerDataSize);
            foreach (SampleLoop loop in Loops)
            {
                bw.Write(loop.CuePointId);
                bw.Write(loop.Type);
                bw.Write(loop.Start);
                bw.Write(loop.End);
                bw.Write(loop.Fraction);
                bw.Write(loop.PlayCount);
            }
            bw.Write(SamplerData);
        }
    }
}
