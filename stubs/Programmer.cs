// Stand-in for the programmer device that writes the chip: that hardware is not here. It holds
// the chip's 6144-byte code area in memory, all 0x00 on a new chip.
using System;

namespace RenvaZo
{
    public class Programmer
    {
        private const int CODE_SIZE = 6144;

        private byte[] m_CodeArea = new byte[CODE_SIZE];

        /// <summary>
        /// Stores an image of exactly 6144 bytes and returns 0. Any other length returns 1 and
        /// leaves the chip as it was.
        /// </summary>
        public int Write(byte[] image)
        {
            if (image == null || image.Length != CODE_SIZE) return 1;

            Array.Copy(image, m_CodeArea, CODE_SIZE);
            return 0;
        }

        /// <summary>
        /// The checksum of the chip's code area.
        /// </summary>
        public UInt16 ReadCrc()
        {
            return CommonFunc.crc16(m_CodeArea, 0, m_CodeArea.Length);
        }
    }
}
