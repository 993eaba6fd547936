using System;
using System.Linq;

namespace Wavelib
{
    /// <summary>
    /// ATRAC9 spesific chunk containing properties for the format.
    /// </summary>
    public class bwAtrac9FormatChunk : bwFormatChunk
    {
        public readonly UInt16 ExtensionSize;

        public readonly UInt16 SamplesPerBlock;
        public readonly UInt32 ChannelMask;
        public readonly byte[] SubFormat;
        public readonly UInt32 VersionInfo;
        public readonly byte[] ConfigData;
        public readonly UInt32 Reserved;

        /// <summary>
        /// This consetructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk length data</param>
        /// <param name="length">Length of the chunk to the </param>
        public bwAtrac9FormatChunk(System.IO.BinaryReader br, int length) : base(br, length)
        {
            // Step back over the extra format bytes the base constructor already consumed, so the
            // extension fields below are read from their start.
            br.BaseStream.Position -= this.ExtraFormatBytes.Length;
            this.ExtensionSize = br.ReadUInt16();
            this.SamplesPerBlock = br.ReadUInt16();
            this.ChannelMask = br.ReadUInt32();
            // The reads below take 36 bytes in total (2 + 2 + 4 + 16 + 4 + 4 + 4), counted from
            // the start of the extra format bytes: the whole of them.
            this.SubFormat = br.ReadBytes(16);
            this.VersionInfo = br.ReadUInt32();
            this.ConfigData = br.ReadBytes(4);
            this.Reserved = br.ReadUInt32();

        }

    }
}
