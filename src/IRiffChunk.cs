/*
 * Defines a single-method contract for objects that write themselves through a BinaryWriter.
 */
using System.IO;
using System.Windows.Forms;

namespace Wavelib
{
    public interface IRiffChunk
    {
        void Serialise(BinaryWriter bw);
    }
}
