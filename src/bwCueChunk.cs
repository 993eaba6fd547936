using System;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// One point of a 'cue ' chunk.
    /// </summary>
    public class bwCuePoint
    {
        public UInt32 Id;
        public UInt32 Position;
        public string DataChunkId;                      //four characters, e.g. "data"
        public UInt32 ChunkStart;
        public UInt32 BlockStart;
        public UInt32 SampleOffset;
    }

    /// <summary>
    /// 'cue ' chunk listing the cue points that markers and regions refer to by id.
    /// </summary>
    public class bwCueChunk : IRiffChunk
    {
        public readonly bwCuePoint[] CuePoints;

        /// <summary>
        /// This constructor will assemble a new chunk from provided points.
        /// </summary>
        public bwCueChunk(bwCuePoint[] points)
        {
            this.CuePoints = points;
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk body</param>
        /// <param name="length">Length of the chunk body</param>
        public bwCueChunk(BinaryReader br, int length)
        {
            this.CuePoints = new bwCuePoint[br.ReadUInt32()];
            for (int i = 0; i < CuePoints.Length; ++i)
            {
                bwCuePoint point = new bwCuePoint();
                point.Id = br.ReadUInt32();
                point.Position = br.ReadUInt32();
                point.DataChunkId = Encoding.ASCII.GetString(br.ReadBytes(4));
                point.ChunkStart = br.ReadUInt32();
                point.BlockStart = br.ReadUInt32();
                point.SampleOffset = br.ReadUInt32();
                CuePoints[i] = point;
            }
        }

        public void Serialise(BinaryWriter bw)
        {
            bw.Write(Encoding.ASCII.GetBytes("cue "), 0, 4);
            bw.Write((UInt32)(4 + 24 * CuePoints.Length));
            bw.Write((UInt32)CuePoints.Length);
            foreach (bwCuePoint point in CuePoints)
            {
                bw.Write(point.Id);
                bw.Write(point.Position);
                bw.Write(Encoding.ASCII.GetBytes(point.DataChunkId), 0, 4);
                bw.Write(point.ChunkStart);
                bw.Write(point.BlockStart);
                bw.Write(point.SampleOffset);
            }
        }
    }
}
