/*
 * Exchanges fixed frames of 32 slots with the USB driver through four functions imported by
 * ordinal. Callers stage commands in the static cmdData, then ECMUSBWrite packs the slots into 512
 * bytes, puts a CRC-8 in the high byte of slot 0's Parm and sends them. ECMUSBRead fills the
 * static respData from the driver and checks that same byte. Both sides compute the CRC with that
 * byte zeroed first. CSCHSP reads one slot the way an HSP slave lays it out and converts to and
 * from transData without loss.
 */
using System;
using System.Runtime.InteropServices;

namespace BrabeVia
{
    public class ECMUSB
    {
        // ***  MELVAVEL MODE (16Byte)  ***
        public const int DEF_MA_MAX = 32;	// EtherCAT Master buffer: 0 master, 1-30 slaves, 31 SDO

        /// <summary>
        /// Sixteen bytes with no padding (2+2+4+4+4), so Marshal.SizeOf gives 16 and 32 slots make
        /// 512 bytes.
        /// </summary>
        public struct transData
        {
            public ushort CMD;  // command mode DB00
            public ushort Parm; // command ext_param 低位byte DB02 高位byte DB03
            public uint Data1;  // DB04-DB07
            public uint Data2;  // DB08-DB11
            public uint Data3;  // DB12-DB15
        }

        /// <summary>
        /// HSP從站看同一個16 byte封包的方式
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CSCHSP
        {
            public ushort CMD;    // DB00
            public ushort Parm;   // DB02
            public uint Pulse1;   // DB04-DB07
            public ushort InOut1; // DB08-DB09
            public uint Pulse2;   // DB10-DB13
            public ushort InOut2; // DB14-DB15

            public static implicit operator transData(CSCHSP p)
            {
                transData t;
                t.CMD = p.CMD;
                t.Parm = p.Parm;
                t.Data1 = p.Pulse1;
                // InOut1 fills the low half of Data2 and the low half of Pulse2 fills its high
                // half; Data3 takes Pulse2's high half, then InOut2. Example: Pulse2 0x12345678,
                // InOut1 0xAAAA and InOut2 0xBBBB give Data2 0x5678AAAA and Data3 0xBBBB1234.
                t.Data2 = (uint)p.InOut1 | (p.Pulse2 << 16);
                t.Data3 = (p.Pulse2 >> 16) | ((uint)p.InOut2 << 16);
                return t;
            }

            public static explicit operator CSCHSP(transData t)
            {
                CSCHSP p;
                p.CMD = t.CMD;
                p.Parm = t.Parm;
                p.Pulse1 = t.Data1;
                p.InOut1 = (ushort)t.Data2;
                // Undoes the split above: Pulse2 is rebuilt from the high half of Data2 and the
                // low half of Data3.
                p.Pulse2 = (t.Data2 >> 16) | (t.Data3 << 16);
                p.InOut2 = (ushort)(t.Data3 >> 16);
                return p;
            }
        }

        public static transData[] cmdData = new transData[DEF_MA_MAX];	// send to USB
        public static transData[] respData = new transData[DEF_MA_MAX];	// recv from USB

        private static int size;
        private static byte[] readBuff; //device resp 讀取緩衝區

        private static CRC8 c8 = new CRC8();
        static ECMUSB()
        {
            size = Marshal.SizeOf(respData[0]);
            // Larger than the 512 bytes that fromBytes and the CRC check use; only that first part
            // is turned back into slots.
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
        /// 將命令封包(32個)轉成byte陣列, 計算CRC填入writeByte[3]並寫回cmdData[0].Parm, 再送到driver
        /// </summary>
        /// <returns>送封包成功或失敗</returns>
        public static bool ECMUSBWrite()
        {
            int n = DEF_MA_MAX * size;
            byte[] arr = new byte[n];
            IntPtr ptr = Marshal.AllocHGlobal(n);
            for (int i = 0; i < DEF_MA_MAX; i++)
            {
                Marshal.StructureToPtr(cmdData[i], ptr, true);
                Marshal.Copy(ptr, arr, size * i, size);
            }
            // Byte 3 is the high byte of slot 0's Parm on a little-endian host; it is zeroed so
            // the CRC does not cover itself.
            arr[3] = 0x00;
            arr[3] = c8.CRC(arr);
            // The driver is sent cmdData, not arr, so the CRC reaches it only by being written
            // back into Parm; the low byte keeps its value from arr[2].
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
            // A failed driver read throws rather than returning false; false means the data
            // arrived but its CRC did not match. respData is overwritten before the check, so it
            // holds the frame even on a mismatch.
            bool success = ECMUSBRead(readBuff, readBuff.Length);
            if (success)
            {
                fromBytes(readBuff);
                return checkCRCValue();
            }
            throw new Exception("Read Fail");
        }

        private static void fromBytes(byte[] arr)
        {
            IntPtr source = Marshal.AllocHGlobal(size);
            Type type = respData[0].GetType();
            try
            {
                for (int i = 0; i < DEF_MA_MAX; i++)
                {
                    Marshal.Copy(arr, i * size, source, size);
                    respData[i] = (transData)Marshal.PtrToStructure(source, type);
                }
            }
            finally { Marshal.FreeHGlobal(source); }
        }

        private static bool checkCRCValue()
        {
            byte origin = readBuff[3];
            readBuff[3] = 0x00;
            byte correctCRC = c8.CRC(readBuff, 0, (DEF_MA_MAX * size));
            // The received byte is put back after the CRC so readBuff stays as it arrived.
            readBuff[3] = origin;
            return origin == correctCRC;
        }
    }
}
