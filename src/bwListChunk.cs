using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Wavelib
{
    /// <summary>
    /// 'LIST' chunk of associated data ('adtl'): the labels of cue points and the lengths of regions.
    /// </summary>
    public class bwListChunk : IRiffChunk
    {
        public readonly string ListType;
        public readonly List<bwLabelChunk> Labels = new List<bwLabelChunk>();
        public readonly List<bwLabeledTextChunk> LabeledText = new List<bwLabeledTextChunk>();

        /// <summary>
        /// This constructor will assemble an empty list of the given type, e.g. "adtl".
        /// </summary>
        public bwListChunk(string listType)
        {
            this.ListType = listType;
        }

        /// <summary>
        /// This constructor will parse a chunk from a provided chunk length.
        /// </summary>
        /// <param name="br">BinaryReader positioned at the start of the chunk body (the list type)</param>
        /// <param name="length">Length of the chunk body</param>
        public bwListChunk(BinaryReader br, int length)
        {
            long end = br.BaseStream.Position + length;
            this.ListType = Encoding.ASCII.GetString(br.ReadBytes(4));

            while (end - br.BaseStream.Position >= 8)
            {
                string id = Encoding.ASCII.GetString(br.ReadBytes(4));
                int size = br.ReadInt32();
                // Each sub-chunk is padded to an even length.
                long next = br.BaseStream.Position + size + size % 2;

                if (id == "labl")
                {
                    uint cuePointId = br.ReadUInt32();
                    Labels.Add(new bwLabelChunk(cuePointId, ReadText(br, size - 4)));
                }
                else if (id == "ltxt")
                {
                    uint cuePointId = br.ReadUInt32();
                    uint sampleLength = br.ReadUInt32();
                    br.ReadBytes(12);   // purpose, country, language, dialect and code page
                    LabeledText.Add(new bwLabeledTextChunk(cuePointId, sampleLength, ReadText(br, size - 20)));
                }

                br.BaseStream.Position = next;
            }
            br.BaseStream.Position = end;
        }

        static string ReadText(BinaryReader br, int length)
        {
            return Encoding.ASCII.GetString(br.ReadBytes(length)).TrimEnd('\0');
        }

        /// <summary>
        /// Writes a sub-chunk of the list: id, length, body, and a pad byte after an odd body.
        /// </summary>
        internal static void WriteSubChunk(BinaryWriter bw, string id, byte[] body)
        {
            bw.Write(Encoding.ASCII.GetBytes(id), 0, 4);
            bw.Write((UInt32)body.Length);
            bw.Write(body);
            if (body.Length % 2 != 0)
                bw.Write((byte)0);
        }

        public void Serialise(BinaryWriter bw)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Encoding.ASCII.GetBytes(ListType), 0, 4);
            foreach (bwLabelChunk label in Labels)
                label.Serialise(w);
            foreach (bwLabeledTextChunk text in LabeledText)
                text.Serialise(w);

            bw.Write(Encoding.ASCII.GetBytes("LIST"), 0, 4);
            bw.Write((UInt32)body.Length);
            bw.Write(body.ToArray());
        }
    }

    /// <summary>
    /// 'labl' sub-chunk: the name of a cue point.
    /// </summary>
    public class bwLabelChunk : IRiffChunk
    {
        public readonly UInt32 CuePointId;
        public readonly string Label;

        public bwLabelChunk(uint cuePointId, string label)
        {
            this.CuePointId = cuePointId;
            this.Label = label;
        }

        public void Serialise(BinaryWriter bw)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(CuePointId);
            w.Write(Encoding.ASCII.GetBytes(Label + "\0"));
            bwListChunk.WriteSubChunk(bw, "labl", body.ToArray());
        }
    }

    /// <summary>
    /// 'ltxt' sub-chunk: the length of the region that starts at a cue point.
    /// </summary>
    public class bwLabeledTextChunk : IRiffChunk
    {
        public readonly UInt32 CuePointId;
        public readonly UInt32 SampleLength;
        public readonly string Purpose = "rgn ";
        public readonly string Text;

        public bwLabeledTextChunk(uint cuePointId, uint sampleLength, string text)
        {
            this.CuePointId = cuePointId;
            this.SampleLength = sampleLength;
            this.Text = text;
        }

        public void Serialise(BinaryWriter bw)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(CuePointId);
            w.Write(SampleLength);
            w.Write(Encoding.ASCII.GetBytes(Purpose), 0, 4);
            w.Write((UInt16)0);     // country
            w.Write((UInt16)0);     // language
            w.Write((UInt16)0);     // dialect
            w.Write((UInt16)0);     // code page
            w.Write(Encoding.ASCII.GetBytes(Text + "\0"));
            bwListChunk.WriteSubChunk(bw, "ltxt", body.ToArray());
        }
    }
}
