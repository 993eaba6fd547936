using System;
using System.Text;
using System.IO;
using System.Xml.Linq;

namespace Wavelib
{
    public class bwXmlChunk : IRiffChunk
    {
        private string m_XmlString;
        private XDocument m_Content;

        public XDocument Content
        {
            get
            {
                if (m_Content == null)
                {
                    m_Content = XDocument.Parse(m_XmlString);
                    // Once parsed, the document is the only copy; dropping the raw text means
                    // Serialise writes the parsed form, whose formatting may differ from the bytes
                    // read.
                    m_XmlString = null;
                }
                return m_Content;
            }
        }


        public bwXmlChunk(BinaryReader br, int length)
        {
            // Reads up to length bytes as UTF-8; a short stream yields fewer bytes, all decoded.
            m_XmlString = Encoding.UTF8.GetString(br.ReadBytes(length));
        }

        public bwXmlChunk(XDocument xmlContent)
        {
            m_Content = xmlContent;
            m_XmlString = null;
        }

        public void Serialise(BinaryWriter bw)
        {
            // Write Chunk type identifier: "iXML"
            bw.Write(Encoding.ASCII.GetBytes("iXML"));

            //Determine XML content string
            string xmlstr = m_XmlString;
            // A parsed or supplied document takes precedence over the raw text, so edits made
            // through Content are written.
            if (m_Content != null)
            {
                xmlstr = m_Content.ToString();
            }

            byte[] xmlbytes = Encoding.UTF8.GetBytes(xmlstr);

            // Write 32bit XML content length
            bw.Write((UInt32)xmlbytes.Length);

            //Write XML content bytes
            bw.Write(xmlbytes);
        }

    }
}
