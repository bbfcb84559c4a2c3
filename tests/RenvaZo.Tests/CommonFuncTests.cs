/*
 * Checks the CRC-16 helpers and the file-size helper in CommonFunc. It also checks the template
 * image that Generate copies.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace RenvaZo.Tests
{
    public class CommonFuncTests
    {
        [Fact]
        public void Crc16IsCcittFalse()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");

            // 0x29B1 is the published check value of CRC-16/CCITT-FALSE over the ASCII digits 1 to
            // 9.
            Assert.Equal(0x29B1, CommonFunc.crc16(check, 0, check.Length));
        }

        [Fact]
        public void Crc16FileCoversOnlyTheWindowAndFileSizeIsItsLength()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, Encoding.ASCII.GetBytes("xx123456789yy"));

                // Offset 2 and length 9 skip the leading "xx" and trailing "yy", so the checksum
                // covers exactly "123456789".
                Assert.Equal(0x29B1, CommonFunc.crc16_file(file, 2, 9));
                Assert.Equal(13, CommonFunc.GetFileSize(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TemplateShipsAsA6KBImageThatOpenAccepts()
        {
            // Generate copies this template, and Open accepts only a 6144-byte file.
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserCode", "CoolingFanCode_5821.bin");

            Assert.Equal(6144, CommonFunc.GetFileSize(template));
            // The template's checksum should equal that of 6144 zero bytes, the same content as
            // Programmer's fresh code area.
            Assert.Equal(CommonFunc.crc16(new byte[6144], 0, 6144), CommonFunc.crc16_file(template, 0, 6144));
        }
    }
}
