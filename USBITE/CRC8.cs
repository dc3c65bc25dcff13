/*
 * Computes an 8-bit checksum of a byte range through a 256-entry table built once per instance;
 * ECMUSB uses one instance both to stamp and to check frames.
 */
namespace BrabeVia
{
    /// <summary>
    /// 封包的8位檢查碼: CRC-8, 多項式0x07, 初值0, 不反轉, 不做最後xor
    /// </summary>
    public class CRC8
    {
        private const byte POLY = 0x07;
        private byte[] table = new byte[256];

        public CRC8()
        {
            for (int i = 0; i < 256; i++)
            {
                byte crc = (byte)i;
                for (int bit = 0; bit < 8; bit++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ POLY : crc << 1);
                table[i] = crc;
            }
        }

        public byte CRC(byte[] data)
        {
            return CRC(data, 0, data.Length);
        }

        public byte CRC(byte[] data, int start, int length)
        {
            byte crc = 0x00;
            // An empty range returns 0.
            for (int i = start; i < start + length; i++)
                crc = table[crc ^ data[i]];
            return crc;
        }
    }
}
