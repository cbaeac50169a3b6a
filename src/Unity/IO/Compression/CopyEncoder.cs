using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// Writes stored deflate blocks: 3 header bits, padding to a byte boundary, LEN, NLEN, then the
    /// raw bytes.
    /// </summary>
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;

        private const int MaxUncompressedBlockSize = 65536;

        
        public CopyEncoder() {}


        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            // Figure out how much data we can read
            int availableSize = 0;
            if (input != null)
            {
                // Reserves PaddingSize bytes for the header and LEN/NLEN; pending bits are
                // subtracted too.
                availableSize = Math.Min(input.Count, output.FreeBytes - 
                                                        PaddingSize - 
                                                        output.BitsInBuffer);
                // We have a max cap when reading a block so this is actually a safe operation
                // (i.e. the input data might be larger in size then what we can fit in one block so reading it
                // all will cause an overflow.)
                if (availableSize > MaxUncompressedBlockSize - PaddingSize)
                {
                    // The cap of 65531 keeps the length within UInt16 (at most 65535) for the LEN
                    // field.
                    availableSize = MaxUncompressedBlockSize - PaddingSize;
                }
            }

            // Write the header
            if (isFinal) 
            {
                // Bit 0 is BFINAL and the next two bits are BTYPE 00 (stored), so 1 marks the last
                // block.
                output.WriteBits(3, 1);
            }
            else 
            {
                output.WriteBits(3, 0);
            }

            // Flush the stream to the nearest byte boundary since we
            // are going to do a byte sized copy
            output.FlushBits();

            // Write the len information
            WriteLenNLen((UInt16)availableSize, output);

            // Write the bytes unchanged.
            if ((input != null) && (availableSize > 0))
            {
                output.WriteBytes(input.Buffer, input.StartIndex, availableSize);

                // Tell input how many bytes we've consumed
                input.ConsumeBytes(availableSize);
            }
        }

        /// <summary>
        /// A null input still produces an empty block with LEN 0.
        /// </summary>
        private void WriteLenNLen(UInt16 len, OutputBuffer output)
        {
            // Write len
            output.WriteUInt16(len);

            // Write nlen
            // Keep it as 16bit, we're intentionally overflowing here.
            UInt16 nlen = (UInt16)~len;
            // NLEN is the one's complement of LEN, e.g. 5 (0x0005) gives 0xFFFA.
            output.WriteUInt16(nlen);
        }
    }
}
