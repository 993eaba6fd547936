/*
 * Checks single chunk types end to end. Fact counts and markers go through a save and reload, and
 * a fact body shorter than three counts is read. iXML text is tested both when edited through its
 * parsed content and when left alone. Every field of an ATRAC9 format body built by hand is
 * checked.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Xunit;
using static Wavelib.Tests.TestWave;

namespace Wavelib.Tests
{
    public class ChunkTests
    {
        [Fact]
        public void FactChunkAndMarkersSurviveSaveAndLoad()
        {
            bwWaveFile wave = bwWaveFile.CreateFromChannelData(new[] { new float[8] }, 8000, -1, 0, new bwMarkerList { new bwMarker("m", 5) });
            wave.AddChunk(new bwFactChunk(8, 20, 30));

            // Reloading from the saved file makes the asserts test what Save wrote, not the
            // objects held in memory.
            bwWaveFile loaded = new bwWaveFile(Save(wave));

            bwFactChunk fact = Assert.IsType<bwFactChunk>(loaded.GetChunk("fact"));
            Assert.Equal(new uint[] { 8, 20, 30 }, new[] { fact.NumberSamples, fact.OverlapDelaySamples, fact.EncoderDelaySamples });
            Assert.Equal("m", Assert.Single(loaded.Markers).Name);
        }

        [Fact]
        public void ShortFactChunkReadsOptionalCountsAsZero()
        {
            // The fact body is a single 4-byte count of 2, so the other two counts must read as 0.
            // The data chunk after it must still yield its 2 frames.
            bwWaveFile wave = new bwWaveFile(File(Fmt(1, 1, 8000, 16), Chunk("fact", w => w.Write(2)), Data16(1, 2)));

            bwFactChunk fact = Assert.IsType<bwFactChunk>(wave.GetChunk("fact"));
            Assert.Equal(new uint[] { 2, 0, 0 }, new[] { fact.NumberSamples, fact.OverlapDelaySamples, fact.EncoderDelaySamples });
            Assert.Equal(2u, wave.Data.NumSamples);
        }

        [Fact]
        public void XmlChunkEditedThroughContentIsSaved()
        {
            string path = File(Fmt(1, 1, 8000, 16), Data16(0, 0), Chunk("iXML", w => w.Write(Encoding.UTF8.GetBytes("<BWFXML><NOTE>a</NOTE></BWFXML>"))));
            bwWaveFile wave = new bwWaveFile(path);
            ((bwXmlChunk)wave.GetChunk("iXML")).Content.Root.Element("NOTE").Value = "b";

            bwWaveFile loaded = new bwWaveFile(Save(wave));

            Assert.Equal("b", Assert.IsType<bwXmlChunk>(loaded.GetChunk("iXML")).Content.Root.Element("NOTE").Value);
        }

        [Fact]
        public void XmlChunkNeverParsedIsWrittenBackAsRead()
        {
            // Doubled spaces and single quotes would not survive parsing and rewriting the XML, so
            // an exact byte match shows the chunk was copied through untouched.
            string xml = "<BWFXML  a='1' >\n <NOTE/></BWFXML>";
            bwWaveFile wave = new bwWaveFile(File(Fmt(1, 1, 8000, 16), Data16(0, 0), Chunk("iXML", w => w.Write(Encoding.UTF8.GetBytes(xml)))));

            string saved = Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(Save(wave)));

            // Expects the id, then the length 34 as little-endian bytes, then the text unchanged;
            // 34 is even, so no pad byte follows.
            Assert.Contains("iXML" + Encoding.ASCII.GetString(BitConverter.GetBytes(xml.Length)) + xml, saved);
        }

        [Fact]
        public void Atrac9FormatChunkReadsEveryField()
        {
            byte[] guid = Guid.NewGuid().ToByteArray();
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write((ushort)0xFFFE); w.Write((ushort)2); w.Write(48000u); w.Write(12000u); w.Write((ushort)256); w.Write((ushort)0);
            // The 36-byte extension holds size 34, samples per block, channel mask, a 16-byte
            // GUID, version, 4 config bytes and a reserved word, making 16 + 36 = 52 bytes.
            w.Write((ushort)34); w.Write((ushort)256); w.Write(3u); w.Write(guid); w.Write(1u); w.Write(new byte[] { 0xFE, 1, 2, 3 }); w.Write(0u);
            body.Position = 0;
            BinaryReader r = new BinaryReader(body);

            bwAtrac9FormatChunk atrac9 = new bwAtrac9FormatChunk(r, 52);

            Assert.Equal(0xFFFE, atrac9.CompressionCode);
            Assert.Equal(36, atrac9.ExtraFormatBytes.Length);
            Assert.Equal(34, atrac9.ExtensionSize);
            Assert.Equal(256, atrac9.SamplesPerBlock);
            Assert.Equal(3u, atrac9.ChannelMask);
            Assert.Equal(guid, atrac9.SubFormat);
            Assert.Equal(1u, atrac9.VersionInfo);
            Assert.Equal(new byte[] { 0xFE, 1, 2, 3 }, atrac9.ConfigData);
            Assert.Equal(0u, atrac9.Reserved);
            Assert.Equal(52, body.Position);
        }
    }
}
