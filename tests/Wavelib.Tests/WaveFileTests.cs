/*
 * Builds RIFF WAVE files in memory through the TestWave helpers, loads them with bwWaveFile and
 * checks the decoded format, samples, loops, markers and chunk list. Saved files are walked by
 * hand to check the RIFF size and even chunk alignment, then reloaded and resaved to compare
 * bytes. Other tests drive bwDataChunk decoding per bit depth directly, the Create*FromChannelData
 * builders, the setters that keep chunk order, and the adding and removing of rave chunks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using static Wavelib.Tests.TestWave;

namespace Wavelib.Tests
{
    public class WaveFileTests
    {
        // Stereo 16-bit, 6 frames, a loop, an INFO list, an odd unknown chunk, and a marker and a region.
        static string FullWave()
        {
            // Data16 gets 12 interleaved values, so 2 channels give 6 frames, and the load test
            // reads Smpl(1, 4) back as a loop from 1 to 4; the 3-byte junk body has an odd size,
            // so saving must add a pad byte.
            return File(
                Fmt(1, 2, 44100, 16),
                Data16(0, 16384, -32768, 8192, 16384, -16384, 100, 0, 0, 0, 1, 1),
                Smpl(1, 4),
                Chunk("LIST", w => { w.Write(Encoding.ASCII.GetBytes("INFOINAM")); w.Write(2); w.Write(Encoding.ASCII.GetBytes("x\0")); }),
                Chunk("junk", w => w.Write(Encoding.ASCII.GetBytes("abc"))),
                Cue(1, 1, 2, 3),
                Chunk("LIST", w =>
                {
                    // Each labl and the ltxt begin with a cue id: "start" names cue 1 and "region"
                    // names cue 2, and the ltxt's second int gives that region a length of 2. The
                    // note for cue 2 does not change its name.
                    w.Write(Encoding.ASCII.GetBytes("adtl"));
                    w.Write(Chunk("labl", l => { l.Write(1); l.Write(Encoding.ASCII.GetBytes("start\0")); }));
                    w.Write(Chunk("note", l => { l.Write(2); l.Write(Encoding.ASCII.GetBytes("n\0")); }));
                    w.Write(Chunk("labl", l => { l.Write(2); l.Write(Encoding.ASCII.GetBytes("region\0")); }));
                    // After the purpose id, the 8 zero bytes fill the country, language, dialect
                    // and code page fields that come before the text.
                    w.Write(Chunk("ltxt", l => { l.Write(2); l.Write(2); l.Write(Encoding.ASCII.GetBytes("rgn ")); l.Write(0L); l.Write(Encoding.ASCII.GetBytes("t\0")); }));
                }));
        }

        /// <summary>
        /// Cue(1, 1, 2, 3) pairs ids with positions, so cue 1 at frame 1 stays a plain marker and
        /// cue 2 at frame 3 becomes a region because an ltxt length exists for it.
        /// </summary>
        static void AssertFullWaveMarkers(bwWaveFile wave)
        {
            Assert.Equal(2, wave.Markers.Count);
            Assert.Equal("start", wave.Markers[0].Name);
            Assert.Equal(1u, wave.Markers[0].Position);
            Assert.IsNotType<bwRegion>(wave.Markers[0]);
            bwRegion region = Assert.IsType<bwRegion>(wave.Markers[1]);
            Assert.Equal("region", region.Name);
            Assert.Equal(3u, region.Position);
            Assert.Equal(2u, region.Length);
        }

        [Fact]
        public void LoadReadsFormatSamplesLoopsMarkersAndRegions()
        {
            bwWaveFile wave = new bwWaveFile(FullWave());

            Assert.Equal(1, wave.Format.CompressionCode);
            Assert.Equal(2, wave.Format.NumChannels);
            Assert.Equal(44100u, wave.Format.SampleRate);
            // 44100 Hz times a BlockAlign of 4 (2 channels times 2 bytes) gives 176400.
            Assert.Equal(176400u, wave.Format.AverageBytesPerSecond);
            Assert.Equal(4, wave.Format.BlockAlign);
            Assert.Equal(16, wave.Format.SignificantBitsPerSample);
            Assert.Equal(6u, wave.Data.NumSamples);
            // Channel 0 takes every other interleaved value (0, -32768, 16384, 100, 0, 1), and
            // each is divided by 32768.
            Assert.Equal(new float[] { 0, -1, 0.5f, 100 / 32768f, 0, 1 / 32768f }, wave.Data.ChannelData[0]);
            Assert.Equal(0.5f, wave.Data.ChannelData[1][0]);
            Assert.True(wave.IsLooping());
            Assert.Equal(1u, wave.Sample.Loops[0].Start);
            Assert.Equal(4u, wave.Sample.Loops[0].End);
            AssertFullWaveMarkers(wave);
            Assert.Equal("abc", Encoding.ASCII.GetString(((bwGenericChunk)wave.GetChunk("junk")).Body));
            // The cue and adtl chunks are taken out; the INFO list stays.
            Assert.Equal(5, wave.Chunks.Count);
            Assert.Null(wave.GetChunk("cue "));
        }

        [Fact]
        public void CueWithoutAdtlGivesMarkersNamedByCueId()
        {
            // With no adtl list, each marker's name is its cue id written as text.
            bwWaveFile wave = new bwWaveFile(File(Fmt(1, 1, 8000, 16), Data16(0, 0, 0, 0), Cue(7, 2, 9, 3)));

            Assert.Equal(new[] { "7", "9" }, wave.Markers.Select(m => m.Name));
            Assert.Equal(new[] { 2u, 3u }, wave.Markers.Select(m => m.Position));
        }

        [Fact]
        public void LoadRejectsFilesThatAreNotRiffWave()
        {
            // This File overload takes the RIFF id and form type, so each case breaks just one of
            // the two header checks.
            InvalidDataException notRiff = Assert.Throws<InvalidDataException>(() => new bwWaveFile(File("RIFX", "WAVE")));
            Assert.Equal("Not a valid wave file - missing RIFF header", notRiff.Message);
            InvalidDataException notWave = Assert.Throws<InvalidDataException>(() => new bwWaveFile(File("RIFF", "AVI ")));
            Assert.Equal("Not a valid wave file - missing WAVE RIFF type", notWave.Message);
        }

        [Fact]
        public void HeaderOnlyLeavesDataNull()
        {
            // With both flags true, Data stays null, yet the fmt values and the smpl loop are
            // still read.
            bwWaveFile wave = new bwWaveFile(FullWave(), true, true);

            Assert.Null(wave.Data);
            Assert.Equal(44100u, wave.Format.SampleRate);
            Assert.True(wave.IsLooping());
        }

        [Fact]
        public void DataBeforeFormatIsStillRead()
        {
            // Data comes before fmt here and is still decoded with that format; the three 16-bit
            // values stay little-endian in RawData.
            bwWaveFile wave = new bwWaveFile(File(Data16(1, 2, 3), Smpl(0, 2), Fmt(1, 1, 8000, 16)));

            Assert.Equal(3u, wave.Data.NumSamples);
            Assert.Equal(new byte[] { 1, 0, 2, 0, 3, 0 }, wave.Data.RawData);
            Assert.Equal(3, wave.Chunks.Count);
        }

        [Fact]
        public void DataChunkDecodesByBitDepth()
        {
            byte[] body = { 0, 0, 0x80, 0xFF, 0xFF, 0x7F };
            bwDataChunk pcm8 = new bwDataChunk(new bwFormatChunk(1, 1, 8000, 8000, 1, 8, new byte[0]), new BinaryReader(new MemoryStream(body)), 6, true);
            // Unsigned 8-bit decodes as (b - 128) / 128, so 0xFF gives 127/128 and 0x7F gives
            // -1/128.
            Assert.Equal(new float[] { -1, -1, 0, 127 / 128f, 127 / 128f, -1 / 128f }, pcm8.ChannelData[0]);

            bwDataChunk pcm24 = new bwDataChunk(new bwFormatChunk(1, 1, 8000, 24000, 3, 24, new byte[0]), new BinaryReader(new MemoryStream(body)), 6, true);
            // The six bytes form two little-endian 24-bit samples: 00 00 80 is -8388608, which
            // gives -1, and FF FF 7F is 8388607.
            Assert.Equal(new float[] { -1, 8388607 / 8388608f }, pcm24.ChannelData[0]);

            // Compression code 2 is not PCM, so no samples are counted and ChannelData stays null.
            bwDataChunk compressed = new bwDataChunk(new bwFormatChunk(2, 1, 8000, 4000, 256, 4, new byte[0]), new BinaryReader(new MemoryStream(body)), 6, true);
            Assert.Equal(0u, compressed.NumSamples);
            Assert.Null(compressed.ChannelData);
        }

        [Fact]
        public void SaveWritesAlignedChunksThatLoadBackTheSame()
        {
            bwWaveFile wave = new bwWaveFile(FullWave());
            // Frame 6 lies one past the last frame (0 to 5); the reloaded file still holds only
            // two markers, so this one does not survive the round trip.
            wave.Markers.Add(new bwMarker("past the end", 6));
            byte[] saved = System.IO.File.ReadAllBytes(Save(wave));

            // The RIFF size field at offset 4 counts every byte after the first 8.
            Assert.Equal(saved.Length - 8, BitConverter.ToInt32(saved, 4));
            // The walk starts after the RIFF header and WAVE type. Each step skips the 8-byte
            // chunk header, the body and a pad byte when the size is odd; for example, the 3-byte
            // junk chunk advances the walk by 12.
            int pos = 12;
            while (pos < saved.Length)
            {
                Assert.Equal(0, pos % 2);
                int size = BitConverter.ToInt32(saved, pos + 4);
                pos += 8 + size + size % 2;
            }
            // Landing exactly on the file length shows that no chunk size overruns the file and
            // that no stray bytes follow the last chunk.
            Assert.Equal(saved.Length, pos);

            string path = Save(wave);
            bwWaveFile loaded = new bwWaveFile(path);
            AssertFullWaveMarkers(loaded);
            Assert.Equal(wave.Data.RawData, loaded.Data.RawData);
            // Resaving the loaded file must give the same bytes as the first save.
            Assert.Equal(saved, System.IO.File.ReadAllBytes(Save(loaded)));
        }

        [Theory]
        [InlineData("double", "44100Hz 64bit stereo")]
        [InlineData("float", "44100Hz 32bit stereo")]
        [InlineData("16bit", "44100Hz 16bit stereo")]
        public void CreateFromChannelDataSavesSamplesLoopAndMarkers(string kind, string description)
        {
            float[][] samples = { new float[] { 0, 0.5f, -0.5f, 1 }, new float[] { -1, 0.25f, 0.125f, 0 } };
            bwMarkerList markers = new bwMarkerList { new bwMarker("m", 1), new bwRegion("r", 2, 1) };
            bwWaveFile created = kind == "double"
                ? bwWaveFile.CreateFromChannelData(samples.Select(ch => ch.Select(x => (double)x).ToArray()).ToArray(), 44100, 1, 3, markers)
                : kind == "float"
                    ? bwWaveFile.CreateFromChannelData(samples, 44100, 1, 3, markers)
                    : bwWaveFile.Create16BitFromChannelData(samples, 44100, 1, 3, markers);

            bwWaveFile loaded = new bwWaveFile(Save(created));

            Assert.Equal(description, loaded.GetDescription());
            Assert.Equal(4u, loaded.Data.NumSamples);
            // For 16-bit output, the raw interleaved value at byte (i * 2 + ch) * 2 must be within
            // 1 of round(32767 * x); for example, -1 gives -32767, so -32768 also passes. Float
            // and double must match exactly, since every test value is exact in binary.
            for (int ch = 0; ch < 2; ++ch)
                for (int i = 0; i < 4; ++i)
                    if (kind == "16bit")
                        Assert.InRange(BitConverter.ToInt16(loaded.Data.RawData, (i * 2 + ch) * 2) - Math.Round(32767 * samples[ch][i]), -1, 1);
                    else
                        Assert.Equal(samples[ch][i], loaded.Data.ChannelData[ch][i]);
            Assert.Equal(1u, loaded.Sample.Loops[0].Start);
            Assert.Equal(3u, loaded.Sample.Loops[0].End);
            Assert.Equal(new[] { "m", "r" }, loaded.Markers.Select(m => m.Name));
            Assert.Equal(1u, Assert.IsType<bwRegion>(loaded.Markers[1]).Length);
        }

        [Fact]
        public void SettersKeepFormatFirstAndDataAfterIt()
        {
            bwWaveFile wave = new bwWaveFile();
            bwSampleChunk sample = new bwSampleChunk();
            bwDataChunk data = new bwDataChunk(new byte[4], 2, 1, bwDataChunk.DataFormat.S16);
            bwFormatChunk format = new bwFormatChunk(1, 1, 44100, 88200, 2, 16, new byte[0]);
            // Data and Sample are set before Format, yet the chunk list ends up with the format
            // first.
            wave.Data = data;
            wave.Sample = sample;
            Assert.False(wave.IsLooping());
            wave.Format = format;
            Assert.Equal(new object[] { format, data, sample }, wave.Chunks.ToArray());

            bwDataChunk data2 = new bwDataChunk(new byte[4], 2, 1, bwDataChunk.DataFormat.S16);
            // Replacing Data keeps the new chunk in the slot of the old one.
            wave.Data = data2;
            Assert.Equal(new object[] { format, data2, sample }, wave.Chunks.ToArray());

            sample.Loops.Add(new SampleLoop() { Start = 0, End = 1 });
            Assert.True(wave.IsLooping());
            // At 44100 Hz, 22050 samples are 500 ms and 250 ms are 11025 samples.
            Assert.Equal(500u, wave.ConvertSamplesToMs(22050));
            Assert.Equal(11025u, wave.ConvertMsToSamples(250));
        }

        [Fact]
        public void AddRaveChunkReplacesAndRemoveRaveChunksRemovesAll()
        {
            Func<string, bwRaveChunk> rave = id => new bwRaveChunk(id, new BinaryReader(new MemoryStream(new byte[2])), 2);
            bwWaveFile wave = new bwWaveFile();
            bwRaveChunk first = rave("XARB"), second = rave("XARB");
            // A second chunk with the same id replaces the first.
            wave.AddRaveChunk(first);
            wave.AddRaveChunk(second);
            Assert.Same(second, wave.GetChunk("XARB"));
            Assert.DoesNotContain(first, wave.Chunks.Cast<object>());

            wave.AddRaveChunk(rave("PARB"));
            wave.AddRaveChunk(rave("WARB"));
            Assert.Equal(3, wave.Chunks.Count);
            // All three rave ids are removed, leaving the chunk list empty.
            wave.RemoveRaveChunks();
            Assert.Empty(wave.Chunks);
            Assert.Null(wave.GetChunk("WARB"));
        }
    }
}
