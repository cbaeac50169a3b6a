// Stand-in for Unity.IO.Compression (the deflate/gzip port bundled with Unity games): GZipStream hands
// on to System.IO.Compression; DeflateInput and OutputBuffer carry what CopyEncoder reads and writes.
using System;
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress
    }

    /// <summary>
    /// Reads (inflates) a gzip stream through System.IO.Compression.GZipStream.
    /// </summary>
    public class GZipStream : Stream
    {
        private readonly System.IO.Compression.GZipStream inner;

        public GZipStream(Stream stream, CompressionMode mode)
        {
            inner = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress);
        }

        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return inner.Read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The bytes still to be encoded: Count bytes of Buffer from StartIndex on.
    /// </summary>
    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Moves past n encoded bytes.
        /// </summary>
        public void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }

    /// <summary>
    /// Writes deflate output into a byte array: bits go in least significant bit first, and whole
    /// bytes go out as they fill.
    /// </summary>
    public class OutputBuffer
    {
        private readonly byte[] byteBuffer;
        private int pos;
        private uint bitBuf;
        private int bitCount;

        public OutputBuffer(byte[] output)
        {
            byteBuffer = output;
        }

        /// <summary>
        /// Room left in the output array, in bytes.
        /// </summary>
        public int FreeBytes
        {
            get { return byteBuffer.Length - pos; }
        }

        /// <summary>
        /// Bytes that the pending bits will take once flushed, plus one spare: (bits / 8) + 1.
        /// </summary>
        public int BitsInBuffer
        {
            get { return (bitCount / 8) + 1; }
        }

        /// <summary>
        /// Appends the n low bits of bits.
        /// </summary>
        public void WriteBits(int n, uint bits)
        {
            bitBuf |= bits << bitCount;
            bitCount += n;
            while (bitCount >= 8)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                bitBuf >>= 8;
                bitCount -= 8;
            }
        }

        /// <summary>
        /// Pads the pending bits with zeros to a byte boundary and writes them out.
        /// </summary>
        public void FlushBits()
        {
            if (bitCount > 0)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                bitBuf = 0;
                bitCount = 0;
            }
        }

        /// <summary>
        /// Low byte first, as deflate stores LEN and NLEN.
        /// </summary>
        public void WriteUInt16(ushort value)
        {
            WriteBits(16, value);
        }

        public void WriteBytes(byte[] bytes, int offset, int count)
        {
            if (bitCount == 0)
            {
                Array.Copy(bytes, offset, byteBuffer, pos, count);
                pos += count;
                return;
            }
            for (int i = 0; i < count; i++)
            {
                WriteBits(8, bytes[offset + i]);
            }
        }
    }
}
