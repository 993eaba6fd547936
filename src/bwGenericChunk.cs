using System;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// A chunk that is kept as raw bytes and written back unchanged.
    /// </summary>
    public class bwGenericChunk : IRiffChunk
    {
        public readonly string ChunkId;                 //the four-character id as read
        public readonly byte[] Body;

        /// <summary>
        /// This constructor will read a chunk's body from a provided chunk length.
        /// </summary>
        /// <param name="chunkId">The chunk's four-character id</param>
        /// <param name="br">BinaryReader positioned at the start of the chunk body</param>
        /// <param name="length">Length of the chunk body</param>
        public bwGenericChunk(string chunkId, BinaryReader br, int length)
        {
            this.ChunkId = chunkId;
            this.Body = br.ReadBytes(length);
        }

        public void Serialise(BinaryWriter bw)
        {
            bw.Write(Encoding.ASCII.GetBytes(ChunkId), 0, 4);
            bw.Write((UInt32)Body.Length);
            bw.Write(Body);
        }
    }

    /// <summary>
    /// A rave chunk ('XARB', 'PARB', 'WARB' or 'rave'), kept as raw bytes under its id.
    /// </summary>
    public class bwRaveChunk : bwGenericChunk
    {
        public bwRaveChunk(string chunkId, BinaryReader br, int length) : base(chunkId, br, length)
        {
        }
    }
}
