using System;
using System.Collections.Generic;

namespace Wavelib
{
    /// <summary>
    /// A named position in the wave, in sample frames.
    /// </summary>
    public class bwMarker
    {
        public readonly string Name;
        public readonly uint Position;

        public bwMarker(string name, uint position)
        {
            this.Name = name;
            this.Position = position;
        }
    }

    /// <summary>
    /// A marker that covers a length of audio.
    /// </summary>
    public class bwRegion : bwMarker
    {
        public readonly uint Length;

        public bwRegion(string name, uint position, uint length) : base(name, position)
        {
            this.Length = length;
        }
    }

    /// <summary>
    /// The markers and regions of a wave file.
    /// </summary>
    public class bwMarkerList : List<bwMarker>
    {
    }
}
