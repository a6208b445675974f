// Stand-in for the maker's general library Rendazo.Utils (StreamWriterReader part), which cannot be had: tagged
// values written straight into a stream, and a reader that moves forward to the next value of the asked tag,
// passing over group markers and values of other tags.
using System;
using System.IO;
using System.Text;

namespace Rendazo.Utils.Classes.StreamWriterReader
{
    public interface IStreamWriterReaderSerializable
    {
        void Serialize(BStreamWriter writer);

        void Deserialize(BStreamReader reader, int parentVersionToCheck);
    }

    internal enum BStreamEintrag : byte
    {
        GroupStart,
        GroupEnd,
        Int32,
        Double,
        Boolean
    }

    public class BStreamWriter : IDisposable
    {
        private readonly BinaryWriter _writer;

        /// <summary>Writes binary; the two flags ask for the XML form, which the callers here never do.</summary>
        public BStreamWriter(Stream stream, bool asXml, bool second)
        {
            _writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        public void Write(int value, string tag)
        {
            Kopf(BStreamEintrag.Int32, tag);
            _writer.Write(value);
        }

        public void Write(double value, string tag)
        {
            Kopf(BStreamEintrag.Double, tag);
            _writer.Write(value);
        }

        public void Write(bool value, string tag)
        {
            Kopf(BStreamEintrag.Boolean, tag);
            _writer.Write(value);
        }

        public void WriteGroupStart(string tag)
        {
            Kopf(BStreamEintrag.GroupStart, tag);
        }

        public void WriteGroupEnd()
        {
            Kopf(BStreamEintrag.GroupEnd, string.Empty);
        }

        private void Kopf(BStreamEintrag art, string tag)
        {
            _writer.Write((byte)art);
            _writer.Write(tag ?? string.Empty);
            _writer.Flush();
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }

    public class BStreamReader : IDisposable
    {
        private readonly BinaryReader _reader;

        public BStreamReader(Stream stream)
        {
            _reader = new BinaryReader(stream, Encoding.UTF8);
        }

        public int ReadInt32(string tag)
        {
            Suche(BStreamEintrag.Int32, tag);
            return _reader.ReadInt32();
        }

        public double ReadDouble(string tag)
        {
            Suche(BStreamEintrag.Double, tag);
            return _reader.ReadDouble();
        }

        public bool ReadBoolean(string tag)
        {
            Suche(BStreamEintrag.Boolean, tag);
            return _reader.ReadBoolean();
        }

        /// <summary>Moves to the value of the next entry with this tag; throws at the end of the stream.</summary>
        private void Suche(BStreamEintrag art, string tag)
        {
            while (true)
            {
                var gelesen = (BStreamEintrag)_reader.ReadByte();
                var gelesenerTag = _reader.ReadString();
                if (gelesen == art && gelesenerTag == tag)
                {
                    return;
                }
                switch (gelesen)
                {
                    case BStreamEintrag.Int32:
                        _reader.ReadInt32();
                        break;
                    case BStreamEintrag.Double:
                        _reader.ReadDouble();
                        break;
                    case BStreamEintrag.Boolean:
                        _reader.ReadBoolean();
                        break;
                }
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
