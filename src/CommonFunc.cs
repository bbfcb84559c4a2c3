/*
 * Computes a CRC-16 over a byte range, either of an array or of a slice of a file, and reports a
 * file's length. crc16_file reads the slice into a buffer and passes it to crc16, which
 * Programmer.ReadCrc also applies to its code area, so both sides of a verify use the same
 * checksum.
 */
using System;
using System.IO;

namespace RenvaZo
{
    #region CommonFunc Class
    /// <summary>
    /// 公共函数：校验和与文件操作
    /// </summary>
    public static class CommonFunc
    {
        /// <summary>
        /// CRC-16/CCITT-FALSE: polynomial 0x1021, initial 0xFFFF, no reflection and no final xor.
        /// For example, the ASCII text "123456789" gives 0x29B1.
        /// </summary>
        public static UInt16 crc16(byte[] buf, int offset, int len)
        {
            UInt16 crc = 0xFFFF;

            for (int i = offset; i < offset + len; i++)
            {
                // Each byte enters the high half of the register and its bits leave from the top,
                // most significant first.
                crc ^= (UInt16)(buf[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) != 0)
                        crc = (UInt16)((crc << 1) ^ 0x1021);
                    else
                        crc = (UInt16)(crc << 1);
                }
            }

            return crc;
        }

        /// <summary>
        /// 计算文件中从 offset 开始 len 个字节的 CRC
        /// </summary>
        public static UInt16 crc16_file(string file, int offset, int len)
        {
            byte[] buf = new byte[len];

            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                // An offset past the end is allowed: the first Read returns 0, and the result is
                // the empty-range CRC 0xFFFF.
                fs.Seek(offset, SeekOrigin.Begin);
                int read = 0;
                while (read < len)
                {
                    int n = fs.Read(buf, read, len - read);
                    // Read returns 0 at end of file, so a file shorter than offset + len is
                    // checksummed only over the bytes it has, with no error.
                    if (n == 0) break;
                    read += n;
                }
                return crc16(buf, 0, read);
            }
        }

        public static long GetFileSize(string file)
        {
            return new FileInfo(file).Length;
        }
    }
    #endregion
}
