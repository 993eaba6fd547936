using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using rage.ToolLib;

//! Implements wave file reading/writing in C#
namespace Wavelib
{
  /// <summary>
  /// Holds a wave file as an ordered list of RIFF chunks plus a marker list. Cue and adtl chunks
  /// are never kept after loading; they are rebuilt from Markers on each save.
  /// </summary>
  public class bwWaveFile
  {

    private bwMarkerList m_Markers;

    /// <summary>Access the markers or regions that are in the file (from Cue and Adtl chunks)</summary>
    /// <remarks>Regions are just markers with non-zero lengths of audio (markers are just a position)</remarks>
    public bwMarkerList Markers
    {
      get { return m_Markers; }
      set { m_Markers = value; }
    }


    /// <summary>
    /// m_Chunks keeps every chunk in write order. m_ChunkLookup maps a fourCC to the first chunk
    /// with that id. LIST chunks, and chunks added through AddChunk, go only into m_Chunks.
    /// </summary>
    ArrayList m_Chunks;
    Hashtable m_ChunkLookup;
    string m_FileName;

    /// <summary>
    /// Internal array of all the chunks in the wave file
    /// </summary>
    public ArrayList Chunks
    {
      get
      {
        return m_Chunks;
      }
    }

    /// <summary>
    /// Gets or sets the format chunk
    /// </summary>
    public bwFormatChunk Format
    {
      get
      {
        return (bwFormatChunk)m_ChunkLookup["fmt "];
      }
      set
      {
        // 'fmt ' is kept at index 0 so the Data setter can place 'data' straight after it.
        // Removing a chunk that is absent does nothing, so the first assignment is fine.
        m_Chunks.Remove(m_ChunkLookup["fmt "]);
        m_Chunks.Insert(0, value);
        m_ChunkLookup["fmt "] = value;
      }
    }

    /// <summary>
    /// Gets or sets the sample chunk
    /// </summary>
    public bwSampleChunk Sample
    {
      get
      {
        return (bwSampleChunk)m_ChunkLookup["smpl"];
      }
      set
      {
        // The sample chunk is appended, so it is written after every chunk already present.
        m_Chunks.Remove(m_ChunkLookup["smpl"]);
        m_ChunkLookup["smpl"] = value;
        m_Chunks.Add(value);
      }
    }

    /// <summary>
    /// Gets or sets the data chunk
    /// </summary>
    /// <remarks>
    /// The position that the data chunk is inserted at is very important.  It MUST come after
    /// the format chunk.  If there's no format chunk, it is put at position 0 in the internal chunk
    /// array.  If it's set when there IS a format chunk, it's put BEHIND the format chunk.  This is
    /// part of the funky story with WAV/XMA files - they have two different format chunks, and we only
    /// ever want to represent one.
    /// </remarks>
    public bwDataChunk Data
    {
      get
      {
        return (bwDataChunk)m_ChunkLookup["data"];
      }
      set
      {
        m_Chunks.Remove(m_ChunkLookup["data"]);
        // Looked up after the old data chunk is removed, so the index stays correct when the old
        // data chunk came before 'fmt '.
        int fmtPos = m_Chunks.IndexOf(m_ChunkLookup["fmt "]);
        if (fmtPos == -1)
        {
          m_Chunks.Insert(0, value);
        }
        else
        {
          m_Chunks.Insert(fmtPos+1, value);
        }
        m_ChunkLookup["data"] = value;
      }
    }


    /// <summary>
    /// Creates a new bwWaveFile instance.  You can supply 0 for headerOnly, or set the
    /// filename to null if you want to load a header yourself later and don't want to use
    /// memory (or set headerOnly true).
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="createFloatArray"></param>
    public bwWaveFile(string fileName, bool createFloatArray, bool headerOnly)
    {
      m_Chunks = new ArrayList();
      m_Markers = new bwMarkerList();
      m_ChunkLookup = new Hashtable();
      m_FileName = null;
      if (!string.IsNullOrEmpty(fileName))
        Load(fileName, createFloatArray, headerOnly);
    }

    /// <summary>A constructor without the headerOnly flag - defaults to false</summary>
    /// <param name="fileName"></param>
    /// <param name="createFloatArray"></param>
    public bwWaveFile(string fileName, bool createFloatArray)
      :
      this(fileName, createFloatArray, false)
    {
    }

    /// <summary>A constructor without the headerOnly flag or the createFloatArray flag - defaults to false/true respectively</summary>
    /// <param name="fileName"></param>
    public bwWaveFile(string fileName)
      :
      this(fileName, true, false)
    {
    }

    /// <summary>A default constructor - gives a wavefile with no chunks</summary>
    public bwWaveFile() : this(null, true, false)
    {
    }


    /// <summary>
    /// Removes any Rave chunks
    /// </summary>
    /// <remarks>
    /// Use with care!  This will remove 'XARB', 'PARB' and 'WARB' chunks
    /// </remarks>
    public void RemoveRaveChunks()
    {
      if (m_ChunkLookup.ContainsKey("XARB"))
      {
        m_Chunks.Remove(m_ChunkLookup["XARB"]);
        m_ChunkLookup.Remove("XARB");
      }

      if (m_ChunkLookup.ContainsKey("PARB"))
      {
        m_Chunks.Remove(m_ChunkLookup["PARB"]);
        m_ChunkLookup.Remove("PARB");
      }

      if (m_ChunkLookup.ContainsKey("WARB"))
      {
        m_Chunks.Remove(m_ChunkLookup["WARB"]);
        m_ChunkLookup.Remove("WARB");
      }
    }


    /// <summary>
    /// Adds a rave chunk to the file, replacing any existing one of the same type
    /// </summary>
    /// <param name="chunk"></param>
    public void AddRaveChunk(bwRaveChunk chunk)
    {
      // The Hashtable indexer returns null for a missing key, so a first chunk of this id is
      // simply added.
      bwRaveChunk current = (bwRaveChunk)m_ChunkLookup[chunk.ChunkId];
      if (current != null)
      {
        m_Chunks.Remove(current);
        m_ChunkLookup.Remove(chunk.ChunkId);
      }

      m_Chunks.Add(chunk);
      m_ChunkLookup.Add(chunk.ChunkId, chunk);
    }

    /// <summary>
    /// Gets or sets the file name
    /// </summary>
    public string FileName
    {
      get
      {
        return m_FileName;
      }
      set
      {
        m_FileName = value;
      }
    }

    /// <summary>
    /// Adds a chunk to the chunk array
    /// </summary>
    /// <param name="chunk"></param>
    public void AddChunk(IRiffChunk chunk)
    {
      m_Chunks.Add(chunk);
    }

    /// <summary>
    /// Returns a chunk of that name from the internal lookup array
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public IRiffChunk GetChunk(string name)
    {
      if (m_ChunkLookup.ContainsKey(name))
        return (IRiffChunk)m_ChunkLookup[name];
      return null;
    }


    /// <summary>
    /// Produces a description of the wave file and returns it - stolen from the Buzz environment
    /// </summary>
    /// <returns></returns>
    public string GetDescription()
    {
      // For example, 48000 Hz, 24 bits and 6 channels gives "48000Hz 24bit 6 channels".
      string desc = Format.SampleRate + "Hz " + Format.SignificantBitsPerSample + "bit ";
      switch (Format.NumChannels)
      {
        case 1:
          desc += "mono";
          break;
        case 2:
          desc += "stereo";
          break;
        default:
          desc = desc + Format.NumChannels + " channels";
          break;
      }
      return desc;
    }

    /// <summary>
    /// Returns the chunk of that name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public IRiffChunk GetChunkByName(string name)
    {
      return (IRiffChunk)m_ChunkLookup[name];
    }

    /// <summary>
    /// Returns true if the wave file is a looping sample
    /// </summary>
    /// <returns></returns>
    public bool IsLooping()
    {
      return (Sample != null && Sample.Loops.Count >= 1);
    }

    /// <summary>
    /// Saves the wave file in its current state
    /// </summary>
    public void Save()
    {
      Save(m_FileName);
    }

    /// <summary>
    /// Saves the wave file under a new name
    /// </summary>
    /// <param name="fileName"></param>
    public void Save(string fileName)
    {
      using (FileStream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
        Save(output);
    }


    /// <summary>
    /// Saves the wave file to a stream
    /// </summary>
    /// <param name="fs"></param>
    public void Save(System.IO.Stream fs)
    {

      //-- Check regions are valid

      // We can't handle regions that are entirely after the end of the wave - so discard them
      ArrayList faultyRegions = new ArrayList();

      // Markers at or past the last sample are removed from m_Markers itself. A list handed in
      // through Markers therefore loses them too.
      foreach (bwMarker mark in m_Markers)
      {
        if (mark.Position >= this.Data.NumSamples)
          faultyRegions.Add(mark);
      }

      foreach (bwMarker mark in faultyRegions)
      {
        m_Markers.Remove(mark);
      }


      // leaveOpen is true, so the caller keeps ownership of the stream. The final Seek needs the
      // stream to be seekable.
      using (BinaryWriter output = new BinaryWriter(fs, Encoding.ASCII, true))
      {

        // A standard wave file has a RIFF chunk followed by a WAVE subchunk
        // then the rest of the chunks start
        byte[] bytes = Encoding.ASCII.GetBytes("RIFF");
        output.Write(bytes);
        output.Write((UInt32)0); // Fill this out at the end because we don't know the magnitude yet

        bytes = Encoding.ASCII.GetBytes("WAVE");
        output.Write(bytes);

        // do a pass over all the chunks, serialising them to the output file (including shimming out)
        foreach (IRiffChunk fd in m_Chunks)
        {
          fd.Serialise(output);
          // RIFF chunks must start on even offsets, so one zero byte pads after any chunk with an
          // odd length.
          if (output.BaseStream.Position % 2 != 0)
            output.Write((byte)0);
        }


        // Cue and adtl chunks are built fresh from Markers here. Loaded ones were removed by
        // PopulateMarkerInfo, so they are not written twice.
        if (Markers.Count > 0)
        {
          bwCueChunk cue;
          bwListChunk list;

          CreateChunksFromMarkers(out cue, out list);
          cue.Serialise(output);
          if (output.BaseStream.Position % 2 != 0)
            output.Write((byte)0);

          list.Serialise(output);
        }


        if (output.BaseStream.Position % 2 != 0)
          output.Write((byte)0);


        // Write out the total size of the file minus the size of the first 8 bytes (just like the header says)
        output.Seek(4, SeekOrigin.Begin);
        // The RIFF size excludes the 'RIFF' id and the size field itself. A 44-byte file stores
        // 36.
        output.Write((UInt32)(output.BaseStream.Length - 8));
      }
    }


    /// <summary>
    /// Converts from sample time to ms time
    /// </summary>
    /// <param name="samples"></param>
    /// <returns></returns>
    public uint ConvertSamplesToMs(uint samples)
    {
      // Truncates toward zero. For example, 22050 samples at 44100 Hz gives 500 ms. A float holds
      // integers exactly only up to 16777216, so larger sample counts are rounded first.
      return (uint)(((float)samples / Format.SampleRate) * 1000);
    }

    /// <summary>
    /// Converts from ms time to sample time
    /// </summary>
    /// <param name="ms"></param>
    /// <returns></returns>
    public uint ConvertMsToSamples(uint ms)
    {
      // For example, 250 ms at 48000 Hz gives 12000 samples. The result is truncated.
      return (uint)((ms / 1000f) * Format.SampleRate);
    }


    /// <summary>
    /// Returns cue points as marker and region objects
    /// </summary>
    public void PopulateMarkerInfo()
    {
      // Turns labl entries from adtl LIST chunks into markers, and ltxt entries into regions.
      // Without adtl, bare cue points become markers. Afterwards the cue and adtl chunks are taken
      // out of the in-memory file.
      ArrayList chunksToBeRemoved = new ArrayList();
      #region ADTL Chunks
      bool foundADTL = false;
      foreach (Object fragment in m_Chunks)
      {
        bwListChunk listChunk = fragment as bwListChunk;
        if (listChunk != null && listChunk.ListType == "adtl")
        {
          foundADTL = true;
          chunksToBeRemoved.Add(listChunk);
          foreach (bwLabelChunk chunk in listChunk.Labels)
          {
            bwCuePoint cuePoint = FindCuePoint(chunk.CuePointId);
            if (cuePoint != null)
            {

              // See if this marker should be a region - it if it has a 'text' block in the contained ADTL chunks
              bool foundText = false;
              uint length = 0;

              // A label becomes a region only if an ltxt entry shares its cue id. The region
              // length is taken from that entry. Labels whose cue id has no cue point are dropped.
              foreach (bwLabeledTextChunk text in listChunk.LabeledText)
              {
                if (text.CuePointId == chunk.CuePointId)
                {
                  foundText = true;
                  length = text.SampleLength;
                  break;
                }
              }


              // In this case, it's a region
              if (cuePoint != null)
              {
                if (foundText)
                  Markers.Add(new bwRegion(chunk.Label, cuePoint.SampleOffset, length));
                else
                  Markers.Add(new bwMarker(chunk.Label, cuePoint.SampleOffset));
              }
            }
          }
        }
      }
      #endregion

      // These are usually PC produced files which aren't using LIST chunks to propagate their labels in - so these are just cue points
      if (!foundADTL)
      {
        // Without adtl labels, each marker is named after its cue id as decimal text, e.g. "3".
        bwCueChunk cue = (bwCueChunk)m_ChunkLookup["cue "];
        if (cue != null)
        {
          foreach (bwCuePoint point in cue.CuePoints)
          {
            Markers.Add(new bwMarker("" + point.Id, point.SampleOffset));
          }
        }
      }

      // The cue chunk is removed only after all labels are resolved, because FindCuePoint reads it
      // through the lookup.
      chunksToBeRemoved.Add(m_ChunkLookup["cue "]);

      // Get rid of all of these now
      foreach (Object fragment in chunksToBeRemoved)
      {
        m_Chunks.Remove(fragment);
      }
      m_ChunkLookup.Remove("cue ");
    }





    /// <summary>
    /// Does the bulk of the loading
    /// </summary>
    /// <param name="fileName"></param>
    void Load(string fileName, bool createFloatArray, bool headerOnly)
    {

      #region Load the file and check the RIFF/WAVE headers

      // Disposed when Load returns or throws, so a rejected file is not left open.
      using BinaryReader r = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read));

      // Check there's a valid RIFF header (fourCC RIFF and 8 bytes of data)
      string sig = Encoding.ASCII.GetString(r.ReadBytes(4));
      if (sig != "RIFF")
      {
        throw new InvalidDataException("Not a valid wave file - missing RIFF header");
      }

      // Skip the total size bytes - we'll work it out anyway
      r.ReadUInt32();


      // After the there should be another four character code - this one is WAVE for a .wav file
      sig = Encoding.ASCII.GetString(r.ReadBytes(4));
      if (sig != "WAVE")
      {
        throw new InvalidDataException("Not a valid wave file - missing WAVE RIFF type");
      }

      #endregion

      // scan on for fourCCs
      bool eohit = false;
      long bodyBookmark = -1;

      // At least 8 bytes must remain to hold a chunk header (fourCC plus size).
      while (!eohit && (r.BaseStream.Length - r.BaseStream.Position) >= 8)
      {
        sig = Encoding.ASCII.GetString(r.ReadBytes(4));
        int size = r.ReadInt32();

        // A chunk can never extend past the end of the file - limit its size to the bytes that remain
        long remaining = r.BaseStream.Length - r.BaseStream.Position;
        // A size read as negative, or longer than the rest of the file, is clamped. For example, a
        // claimed 1000 bytes with 600 left becomes 600.
        if (size < 0 || size > remaining)
          size = (int)remaining;

        // We've already had a chunk of this kind, and we're relying on it being at the end of the file (so we can find the 'data' chunk)
        if (m_ChunkLookup[sig] != null)
        {
          r.BaseStream.Seek(r.BaseStream.Position + size, SeekOrigin.Begin);
          continue;
        }


        // Their clever wave tools obviously just finish writing the wave, then write the cue chunks and mangle the 'data' chunk header to
        // shove marker data into it.
        //
        // This is why we only allow the first one of these.
        switch(sig.ToLower())
        {

          case "fmt ":
            // The compression tag is peeked to choose the format chunk class. The rewind lets the
            // constructor read the whole chunk from its start.
            ushort compression = r.ReadUInt16();
            r.BaseStream.Position -= 2;  // Rewind so we can consume the whole chunk correctly

            bwFormatChunk fmtc;
            if (compression == 0x166) // XMA file
              fmtc = new bwXMAFormatChunk(r, size);
            else
              fmtc = new bwFormatChunk(r, size);
            
            
            m_Chunks.Add(fmtc);
            m_ChunkLookup.Add(sig, fmtc);

            // This is cheeky - if 'smpl' (the sample chunk) comes after this 'fmt ' chunk the data will
            // not have been loaded yet - skip it so we can pick it all up in one go.
            //
            // Obviously breaks for XMA blocks or any data that isn't in order
            if (headerOnly == false && m_ChunkLookup["data"] == null && bodyBookmark != -1)
              r.BaseStream.Seek(bodyBookmark, SeekOrigin.Begin);

            break;

          case "data":
            // Sample data can only be decoded once the format is known. Otherwise, or for
            // header-only loads, the body is skipped.
            if (m_ChunkLookup["fmt "] != null && !headerOnly)
            {
              bwDataChunk datac = new bwDataChunk((bwFormatChunk)m_ChunkLookup["fmt "], r, size, createFloatArray);
              m_ChunkLookup.Add(sig, datac);
              m_Chunks.Add(datac);
            }
            else
            {
              // The start of this chunk has 8 bytes before the data starts (sig + length)
              bodyBookmark = r.BaseStream.Position - 8;
              r.BaseStream.Seek(r.BaseStream.Position + size, SeekOrigin.Begin);
            }
            break;


          case "cue ":
            bwCueChunk cuebody = new bwCueChunk(r, size);
            m_Chunks.Add(cuebody);
            m_ChunkLookup.Add(sig, cuebody);
            break;
          case "list":
            // A LIST whose type starts with 'a' is parsed as a list chunk; any other is kept as
            // raw bytes. LIST chunks are not put in the lookup, so each one is kept.
            if (r.PeekChar() == 'a')
              m_Chunks.Add(new bwListChunk(r, size));
            else
              m_Chunks.Add(new bwGenericChunk(sig, r, size));
            break;
          case "smpl":
            bwSampleChunk sample = new bwSampleChunk(r, size);
            m_Chunks.Add(sample);
            m_ChunkLookup.Add(sig, sample);
            break;
          case "fact":
            bwFactChunk fact = new bwFactChunk(r, size);
            m_Chunks.Add(fact);
            m_ChunkLookup.Add(sig, fact);
            break;
          case "ixml":
            bwXmlChunk xml = new bwXmlChunk(r, size);
            m_Chunks.Add(xml);
            m_ChunkLookup.Add(sig, xml);
            break;

          case "rave":
            new bwRaveChunk(sig, r, size);
            break;

          case "xarb":
          case "parb":
          case "warb":
            bwRaveChunk raveChunk = new bwRaveChunk(sig, r, size);
            m_Chunks.Add(raveChunk);
            m_ChunkLookup.Add(sig, raveChunk);
            break;
          default:
            bwGenericChunk unknownChunk = new bwGenericChunk(sig, r, size);
            m_Chunks.Add(unknownChunk);
            m_ChunkLookup.Add(sig, unknownChunk);
            break;
        }

        // Realign the file pointer
        if (size % 2 != 0)
        {
          if (r.BaseStream.Position != r.BaseStream.Length)
            r.ReadByte();
          else
            Console.Out.WriteLine("Warning: File " + fileName + " has an uneven number of bytes and no padding");
        }

        // Check to see if we're at the end of the file
        if (r.BaseStream.Position >= r.BaseStream.Length - 1)
          eohit = true;

      }

      r.Close();

      m_FileName = fileName;

      // Now we've loaded the file, populate the markers object with marker information from the cue and adtl chunks
      // and then remove them from the in-memory file (so we don't accidentally write them back out if you don't
      // intend for it to happen).
      PopulateMarkerInfo();

    }



    /// <summary>
    /// Uses a marker id to find the interesting cuepoint data it represents
    /// </summary>
    /// <param name="cuePointId"></param>
    /// <returns></returns>
    bwCuePoint FindCuePoint(uint cuePointId)
    {
      bwCueChunk cueChunk = (bwCueChunk)m_ChunkLookup["cue "];
      if (cueChunk != null)
      {
        foreach (bwCuePoint point in cueChunk.CuePoints)
        {
          if (point.Id == cuePointId)
            return point;
        }
      }
      return null;
    }


    /// <summary>
    /// Creates cue and adtl chunks from the marker array
    /// </summary>
    /// <param name="cue"></param>
    /// <param name="list"></param>
    void CreateChunksFromMarkers(out bwCueChunk cue, out bwListChunk list)
    {
      list = new bwListChunk("adtl");

      ArrayList cues = new ArrayList();

      // Each marker's labl, ltxt and cue point share one id starting at 0. This is what lets
      // PopulateMarkerInfo pair them up again on load.
      uint id = 0;
      foreach (bwMarker marker in m_Markers)
      {
        // Create a marker (applicable to all types of markers)
        list.Labels.Add(new bwLabelChunk(id, marker.Name));

        // Add an extra labl chunk if it's a region
        if (marker is bwRegion)
        {
          bwRegion region = (bwRegion)marker;
          list.LabeledText.Add(new bwLabeledTextChunk(id, region.Length, region.Name));
        }

        // Add a new cue point
        bwCuePoint point = new bwCuePoint();
        // Both the cue position and the sample offset are the marker's sample position.
        point.Position = marker.Position;
        point.Id = id++;
        point.DataChunkId = "data";
        point.BlockStart = 0;
        point.ChunkStart = 0;
        point.SampleOffset = marker.Position;
        cues.Add(point);
      }

      cue = new bwCueChunk((bwCuePoint[])cues.ToArray(typeof(bwCuePoint)));
    }

    /// <summary>
    /// Static method to create a new wavefile from raw audio data (each channel is a double[] array of 
    /// normalised -1.0 <> 1.0 audio values).  Will be created as 64 bit float wavefile.
    /// </summary>
    /// <param name="sampleData"></param>
    /// <param name="sampleRate"></param>
    /// <param name="loopStart"></param>
    /// <param name="loopEnd"></param>
    /// <param name="markers"></param>
    /// <returns></returns>
    public static bwWaveFile CreateFromChannelData(double[][] sampleData, uint sampleRate, int loopStart, int loopEnd, bwMarkerList markers)
    {
      bwWaveFile ret = new bwWaveFile();
      int numChannels = sampleData.Length;

      // Format tag 3 is IEEE float. The byte rate is rate × channels × 8, e.g. 48000 Hz stereo
      // gives 768000.
      bwFormatChunk fmt = new bwFormatChunk(3, (ushort)numChannels, sampleRate, (sampleRate * (uint)numChannels) * 8, 8, 64, new byte[0]);
      ret.Format = fmt;

      // Every channel is read up to channel 0's length, so each channel needs at least that many
      // samples. At least one channel is required.
      int numSamples = sampleData[0].Length;

      // One 8-byte value per channel per frame, e.g. 2 channels × 1000 frames gives 16000 bytes.
      byte[] buf = new byte[numChannels * 8 * numSamples];

      BinaryWriter w = new BinaryWriter(new MemoryStream(buf));

      // Samples are interleaved frame by frame: channel 0, channel 1, … for each sample index.
      for (int i = 0; i < numSamples; ++i)
      {
        for (int ch = 0; ch < numChannels; ++ch)
        {
          w.Write(sampleData[ch][i]);
        }
      }
      w.Close();

      bwDataChunk data = new bwDataChunk(buf, (uint)numSamples, (uint)numChannels, bwDataChunk.DataFormat.F64);
      ret.Data = data;

      // A loopStart of -1 means no loop. loopEnd is used only when a loop is added.
      if (loopStart != -1)
      {
        bwSampleChunk sample = new bwSampleChunk();
        sample.Loops.Add(new SampleLoop() { Start = (uint)loopStart, End = (uint)loopEnd });
        sample.SampleLoops = 1;
        ret.Sample = sample;
      }

      // The caller's list is stored, not copied.
      ret.Markers = markers;

      return ret;
    }

    /// <summary>
    /// Static method to create a new wavefile from raw audio data (each channel is a float[] array of 
    /// normalised -1.0 <> 1.0 audio values).  Will be created as 32 bit float wavefile.
    /// </summary>
    /// <param name="sampleData"></param>
    /// <param name="sampleRate"></param>
    /// <param name="loopStart"></param>
    /// <param name="loopEnd"></param>
    /// <param name="markers"></param>
    /// <returns></returns>
    public static bwWaveFile CreateFromChannelData(float[][] sampleData, uint sampleRate, int loopStart, int loopEnd, bwMarkerList markers)
    {
      bwWaveFile ret = new bwWaveFile();
      int numChannels = sampleData.Length;

      // Format tag 3 is IEEE float with 4 bytes per value, e.g. 44100 Hz mono gives a byte rate of
      // 176400.
      bwFormatChunk fmt = new bwFormatChunk(3, (ushort)numChannels, sampleRate, (sampleRate * (uint)numChannels) * 4, 4, 32, new byte[0]);
      ret.Format = fmt;

      int numSamples = sampleData[0].Length;

      byte[] buf = new byte[numChannels * 4 * numSamples];

      BinaryWriter w = new BinaryWriter(new MemoryStream(buf));

      for (int i = 0; i < numSamples; ++i)
      {
        for (int ch = 0; ch < numChannels; ++ch)
        {
          w.Write(sampleData[ch][i]);
        }
      }
      w.Close();

      bwDataChunk data = new bwDataChunk(buf, (uint)numSamples, (uint)numChannels, bwDataChunk.DataFormat.F32);
      ret.Data = data;

      if (loopStart != -1)
      {
        bwSampleChunk sample = new bwSampleChunk();
        sample.Loops.Add(new SampleLoop() { Start = (uint)loopStart, End = (uint)loopEnd });
        sample.SampleLoops = 1;
        ret.Sample = sample;
      }

      ret.Markers = markers;

      return ret;
    }

    /// <summary>
    /// Static method to create a new wavefile from raw audio data (each channel is a float[] array of 
    /// normalised -1.0 <> 1.0 audio values).  Will be created as 16 bit integer wavefile.
    /// </summary>
    /// <param name="sampleData"></param>
    /// <param name="sampleRate"></param>
    /// <param name="loopStart"></param>
    /// <param name="loopEnd"></param>
    /// <param name="markers"></param>
    /// <returns></returns>
    public static bwWaveFile Create16BitFromChannelData(float[][] sampleData, uint sampleRate, int loopStart, int loopEnd, bwMarkerList markers)
    {
      bwWaveFile ret = new bwWaveFile();
      int numChannels = sampleData.Length;

      // Format tag 1 is integer PCM with 2 bytes per value, e.g. 48000 Hz stereo gives a byte rate
      // of 192000.
      bwFormatChunk fmt = new bwFormatChunk(1, (ushort)numChannels, sampleRate, (sampleRate * (uint)numChannels) * 2, 2, 16, new byte[0]);
      ret.Format = fmt;

      int numSamples = sampleData[0].Length;

      byte[] buf = new byte[numChannels * 2 * numSamples];

      BinaryWriter w = new BinaryWriter(new MemoryStream(buf));

      for (int i = 0; i < numSamples; ++i)
      {
        for (int ch = 0; ch < numChannels; ++ch)
        {
          // Normalised input is scaled by Int16.MaxValue so that 1.0 maps to the largest positive
          // 16-bit value before the result is cast to Int16.
          Int16 sampleValue = (Int16)Utility.DitherAndRoundSample16Bit(Int16.MaxValue * sampleData[ch][i]);
          w.Write(sampleValue);
        }
      }
      w.Close();

      bwDataChunk data = new bwDataChunk(buf, (uint)numSamples, (uint)numChannels, bwDataChunk.DataFormat.S16);
      ret.Data = data;

      if (loopStart != -1)
      {
        bwSampleChunk sample = new bwSampleChunk();
        sample.Loops.Add(new SampleLoop() { Start = (uint)loopStart, End = (uint)loopEnd });
        sample.SampleLoops = 1;
        ret.Sample = sample;
      }

      ret.Markers = markers;

      return ret;
    }
  }
}
