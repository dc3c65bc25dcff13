/*
 * Exchanges fixed-size command and response packets with a USB device through an unmanaged
 * library. Callers fill the shared static cmdData array, then call ECMUSBWrite, which stamps a
 * check byte into byte 3 of the serialized packet and sends it. ECMUSBRead fills readBuff, unpacks
 * it into respData and verifies byte 3 the same way. Both packets hold 42 transData records of 12
 * bytes each, and byte 3 is the high byte of the first record's Parm.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BrabeVia
{
    public class ECMUSB
    {
        // ***  MELVAVEL MODE  ***
        public const int DEF_MA_MAX = 42;	// EtherCAT Master buffer

        // parm state 設定目標站號值
        public const int STATE_INIT = 1;
        public const int STATE_PRE_OP = 2;
        public const int STATE_SAFE_OP = 4;
        public const int STATE_OPERATIONAL = 8;

        /// <summary>
        /// Each record marshals to 12 bytes: CMD at offset 0, Parm at 2, Data1 at 4 and Data2 at 8,
        /// matching the DB offsets in the field comments.
        /// </summary>
        public struct transData{
        public ushort CMD;  // command mode DB00
        public ushort Parm; // command ext_param 低位byte DB02 高位byte DB03
        public uint Data1;  // DB04-DB07
        public uint Data2;  // DB08-DB11
        }
        //=====Command=====
        public const ushort NOP = 0x00;
        public const ushort SET_STATE = 0x01;
        public const ushort SET_AXIS = 0x02;
        public const ushort SET_DC = 0x03;

        public const ushort DRIVE_MODE = 0x06;
        public const ushort SDO_RD = 0x07;
        public const ushort SDO_WR = 0x08;
        public const ushort HOME_MODE = 0x09;

        public const ushort ALM_CLR = 0x10;
        public const ushort SV_ON = 0x11;
        public const ushort SV_OFF = 0x12;
        public const ushort IO_RD = 0x13;
        public const ushort IO_WR = 0x14;
        public const ushort CSP = 0x15;
        public const ushort CSV = 0x16;
        public const ushort CST = 0x17;
        public const ushort GO_HOME = 0x18;
        public const ushort Abort_HOME = 0x19;
        public const ushort LIO_RD = 0x21;//DI2
        public const ushort LIO_WR = 0x22;//DO2
        public const ushort GET_VER = 0xF0;
        // dev mode mask
        public const uint CSP_MODE = 0x08;
        public const uint CSV_MODE = 0x09;
        public const uint CST_MODE = 0x0a;

        public const uint FREERUN = 0;
        public const uint DCSYNC = 1;

        /// <summary>
        /// These are shared packet buffers with one slot per record, indexed 0 to 41. Nothing here
        /// clears them between calls, so old entries are sent again unless overwritten.
        /// </summary>
        public static transData[] cmdData = new transData[DEF_MA_MAX];	// send to USB
        public static transData[] respData = new transData[DEF_MA_MAX];	// recv from USB

        public const short DRIVE = 0;
        public const short IO = 1;
        public const short HSP = 2;
        public const short None = 15;
        private static int size;
        private static byte[] readBuff; //device resp 讀取緩衝區

        private static CRC8 c8 = new CRC8();
        static ECMUSB()
        {
            // size is the marshalled record size used for every offset. The read buffer is larger
            // than the 504 bytes of records, and only those 504 bytes are unpacked and checked.
            size = Marshal.SizeOf(respData[0]);
            readBuff = new byte[612];
        }

        [DllImport("NEXTWUSBLib.dll", EntryPoint = "#1")]
        public static extern bool OpenECMUSB();

        [DllImport("NEXTWUSBLib.dll", EntryPoint = "#2")]
        public static extern void CloseECMUSB();

        [DllImport("NEXTWUSBLib.dll", EntryPoint = "#3")]
        private static extern bool ECMUSBWrite(transData[] data, int dwlength);

        [DllImport("NEXTWUSBLib.dll", EntryPoint = "#4")]
        private static extern bool ECMUSBRead(byte[] data, int dwlength);

        /// <summary>
        /// 將以結構儲存的命令封包(42個)轉成byte陣列
        /// writeByte[3]先填0後,計算整個陣列的CRC檢查碼
        /// 填入writeByte[3]並寫回cmdData[0].Parm
        /// 再將封包資訊送到driver
        /// </summary>
        /// <returns>送封包成功或失敗</returns>
        public static bool ECMUSBWrite()
        {
            // Each record is marshalled through one unmanaged scratch block and copied to its
            // offset; for example, record 2 lands at bytes 24 to 35.
            int n = DEF_MA_MAX * size;
            byte[] arr = new byte[n];
            IntPtr ptr = Marshal.AllocHGlobal(n);
            for (int i = 0; i < DEF_MA_MAX; i++)
            {
                Marshal.StructureToPtr(cmdData[i], ptr, true);
                Marshal.Copy(ptr, arr, size * i, size);
            }
            // Byte 3 is zeroed before checksumming so the previous check value doesn't feed into
            // the new one. checkCRCValue applies the same rule to responses.
            arr[3] = 0x00;
            arr[3] = c8.CRC(arr);
            // The check byte becomes the high byte of cmdData[0].Parm, with the low byte kept.
            // This is needed because the driver is handed cmdData rather than arr, which only
            // serves to compute the byte.
            cmdData[0].Parm = (ushort)((arr[3] << 8) + arr[2]);
            Marshal.FreeHGlobal(ptr);
            return ECMUSBWrite(cmdData, n);
        }

        /// <summary>
        /// 從driver讀取device resp封包,轉成respData並檢查CRC檢查碼
        /// </summary>
        /// <returns>CRC檢查碼是否正確</returns>
        public static bool ECMUSBRead()
        {
            // A failed driver read throws instead of returning false, so false from this method
            // means only a check-byte mismatch.
            bool success = ECMUSBRead(readBuff, readBuff.Length);
            if (success)
            {
                fromBytes(readBuff);
                return checkCRCValue();
            }
            throw new Exception("Read Fail");
        }

        /// <summary>
        /// 將42個resp byte array轉成respData結構陣列
        /// </summary>
        /// <param name="arr">輸入要讀取的byte陣列，index值＋size*n即可</param>
        private static void fromBytes(byte[] arr)
        {
            IntPtr source = Marshal.AllocHGlobal(size);
            Type type = respData[0].GetType();
            try
            {
                for (int i = 0; i < DEF_MA_MAX; i++)
                {
                    // Record i is copied from bytes i*size onward; for example, record 41 starts
                    // at byte 492.
                    Marshal.Copy(arr, i * size, source, size);
                    respData[i] = (transData)Marshal.PtrToStructure(source, type);
                }
            }
            catch (Exception) { }
            finally { Marshal.FreeHGlobal(source); }
        }

        /// <summary>
        /// device resp封包中readBuff[3]為8位檢查碼
        /// 將檢查碼部分放0後，計算device resp CRC檢查碼並比對
        /// </summary>
        /// <returns>檢查碼是否相符</returns>
        private static bool checkCRCValue()
        {
            byte origin = readBuff[3];
            readBuff[3] = 0x00;
            byte correctCRC = c8.CRC(readBuff, 0, (DEF_MA_MAX * size));
            // The received byte is restored after computing, so readBuff is unchanged on return.
            readBuff[3] = origin;
            return origin == correctCRC;
        }

        /// <summary>
        /// 不計算CRC,直接將cmdData封包資訊送到driver
        /// </summary>
        /// <returns>送封包成功或失敗</returns>
        public static bool ECMUSBWriteTest()
        {
            // Whatever cmdData[0].Parm already holds, from an earlier ECMUSBWrite or from the
            // caller, goes out unchanged.
            return ECMUSBWrite(cmdData, DEF_MA_MAX * size);
        }
    }
}
