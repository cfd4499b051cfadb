// Stand-in for FXLibrary, the boards' USB interface library (not available here): a plain in-memory
// board. Registers, AHB memory, the DDC devices and the I2C ports are kept in memory, per opened board
// index (every FX2intf that opens an index shares that board's memory); the helpers that only compute
// on their arguments (GetKm, Sha1Cal, array_diff, AHB_diff_mem, the hex dumps) do that work. The HDCP
// 1.x cipher is refused with a non-zero status.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace FXLibrary
{
    public class FX2intf
    {
        // Board memory: 32-bit registers, one 8 KB AHB window per ahb_sel, 256 bytes per DDC device
        // address, 256 bytes per (I2C port << 8 | device address), the interrupt status word.
        // Open hands each instance the memory of the board it opens; the cores' run threads share it.
        public ConcurrentDictionary<uint, uint> Registers = new ConcurrentDictionary<uint, uint>();
        public ConcurrentDictionary<uint, byte[]> Ahb = new ConcurrentDictionary<uint, byte[]>();
        public ConcurrentDictionary<uint, byte[]> Ddc = new ConcurrentDictionary<uint, byte[]>();
        public ConcurrentDictionary<uint, byte[]> I2c = new ConcurrentDictionary<uint, byte[]>();
        public ulong Interrupts;

        // Each engine block (0x1000-0x7FFF) has a free-running timer at offset 0x03, counting 1/16 ms.
        const uint RealTimeOffset = 0x03;
        const uint HdcpPort = 0x74;
        Stopwatch clock = Stopwatch.StartNew();

        // The first instance that opened each board index holds that board's memory.
        static readonly ConcurrentDictionary<int, FX2intf> openedBoards = new ConcurrentDictionary<int, FX2intf>();

        public static ArrayList UsbScan()
        {
            return new ArrayList { "SL-8800 #0 (in-memory board)" };
        }

        public uint Open(int index)
        {
            if (index != 0) return 1;
            FX2intf board = openedBoards.GetOrAdd(index, this);
            Registers = board.Registers;
            Ahb = board.Ahb;
            Ddc = board.Ddc;
            I2c = board.I2c;
            clock = board.clock;
            return 0;
        }

        static byte[] Area(ConcurrentDictionary<uint, byte[]> store, uint key, int size)
        {
            return store.GetOrAdd(key, k => new byte[size]);
        }

        public uint wregWrite(uint addr, uint data)
        {
            Registers[addr] = data;
            return 0;
        }

        public uint wregRead(uint addr)
        {
            if (addr >= 0x1000 && addr < 0x8000 && (addr & 0xFFF) == RealTimeOffset)
                return (uint)(clock.Elapsed.TotalMilliseconds * 16);
            uint data;
            Registers.TryGetValue(addr, out data);
            return data;
        }

        public ulong interruptRead()
        {
            return Interrupts;
        }

        public uint i2c_write(uint port, int devAddr, int reg, byte[] data, uint numOfBytes)
        {
            Array.Copy(data, 0, Area(I2c, (port << 8) | (uint)devAddr, 256), reg, numOfBytes);
            return 0;
        }

        //----------------------------------------------------------------
        // AHB memory of the engines
        //----------------------------------------------------------------
        public uint AHBWrite(uint ahb_sel, uint addr, uint data)
        {
            Array.Copy(BitConverter.GetBytes(data), 0, Area(Ahb, ahb_sel, 0x2000), addr & 0x1FFF, 4);
            return 0;
        }

        public uint AHBReadByte(uint ahb_sel, uint addr)
        {
            return Area(Ahb, ahb_sel, 0x2000)[addr & 0x1FFF];
        }

        public uint AHB_write_array(uint ahb_sel, uint addr, uint size, byte[] data)
        {
            Array.Copy(data, 0, Area(Ahb, ahb_sel, 0x2000), addr & 0x1FFF, size);
            return 0;
        }

        public uint AHB_read_array(uint ahb_sel, uint addr, uint size, ref byte[] buf)
        {
            Array.Copy(Area(Ahb, ahb_sel, 0x2000), addr & 0x1FFF, buf, 0, size);
            return 0;
        }

        /// <summary>Number of bytes that differ between the two regions (0 = equal).</summary>
        public uint AHB_diff_mem(uint ahb_sel, uint addrA, uint addrB, uint size, uint reserved1, uint reserved2, uint reserved3)
        {
            byte[] mem = Area(Ahb, ahb_sel, 0x2000);
            uint diff = 0;
            for (uint i = 0; i < size; i++)
                if (mem[(addrA + i) & 0x1FFF] != mem[(addrB + i) & 0x1FFF]) diff++;
            return diff;
        }

        public string AHB_mem_printf(string name, string format, uint ahb_sel, uint addr, uint size, uint perLine, uint reserved1, uint reserved2, uint verbose)
        {
            byte[] data = new byte[size];
            AHB_read_array(ahb_sel, addr, size, ref data);
            return array_printf(name, format, data, 0, size, perLine, verbose);
        }

        public string array_printf(string name, string format, byte[] data, uint start, uint size, uint perLine, uint verbose)
        {
            StringBuilder dump = new StringBuilder(name + ":\r\n");
            for (uint i = 0; i < size; i++)
                dump.AppendFormat("{0:X2}{1}", data[start + i], ((i + 1) % perLine == 0 || i + 1 == size) ? "\r\n" : " ");
            if (verbose != 0) Console.Write(dump);
            return dump.ToString();
        }

        /// <summary>0 when the first lenA bytes of a equal the first lenB bytes of b.</summary>
        public uint array_diff(byte[] a, int lenA, byte[] b, int lenB)
        {
            if (lenA != lenB) return 1;
            for (int i = 0; i < lenA; i++)
                if (a[i] != b[i]) return 1;
            return 0;
        }

        //----------------------------------------------------------------
        // HDCP 1.x computations
        //----------------------------------------------------------------
        /// <summary>Km: the 56-bit sum of the device keys whose index is a set bit of the other side's KSV.</summary>
        public ulong GetKm(ulong[] keys, ulong ksv)
        {
            ulong km = 0;
            for (int i = 0; i < 40; i++)
                if (((ksv >> i) & 1) != 0) km += keys[i];
            return km & 0xFFFFFFFFFFFFFFUL;
        }

        /// <summary>The HDCP 1.x block cipher run of the authentication: first output, R0 and M0
        /// from Km, REPEATER and An. Its tables (LFSR taps, S-boxes) are the licensed HDCP
        /// specification's and are not in this stand-in, so it refuses with a non-zero status and
        /// leaves the outputs as they are.</summary>
        public uint HDCPAuthenticationCal(ulong Km, uint bRepeater, ulong An, ref ulong outA, ref ulong R0, ref ulong M0)
        {
            return 1;
        }

        public uint Sha1Cal(byte[] input, uint length, ref byte[] digest)
        {
            using (SHA1 sha = SHA1.Create())
                digest = sha.ComputeHash(input, 0, (int)length);
            return 0;
        }

        //----------------------------------------------------------------
        // DDC access to the DUT's HDCP port (device 0x74)
        //----------------------------------------------------------------
        public uint ddc_readburst(int devAddr, int offset, byte[] buf, int count, int reserved, int retry)
        {
            Array.Copy(Area(Ddc, (uint)devAddr, 256), offset, buf, 0, count);
            return 0;
        }

        uint PortRead(int offset, byte[] buf, int count)
        {
            return ddc_readburst((int)HdcpPort, offset, buf, count, 0, 3);
        }

        uint PortWrite(int offset, byte[] data, int count)
        {
            Array.Copy(data, 0, Area(Ddc, HdcpPort, 256), offset, count);
            return 0;
        }

        public uint ReadBcaps(ref byte[] buf) { return PortRead(0x40, buf, 1); }
        public uint ReadBstatus(ref byte[] buf) { return PortRead(0x41, buf, 2); }
        public uint ReadKSV(ref byte[] buf) { return PortRead(0x43, buf, 5); }
        public uint RepReadKSV(ref byte[] list, uint devcnt) { return PortRead(0x43, list, (int)devcnt * 5); }
        public uint ReadVp(ref byte[] buf) { return PortRead(0x20, buf, 20); }
        public uint WriteAinfo(byte[] b) { return PortWrite(0x15, b, 1); }
        public uint WriteAn(byte[] an) { return PortWrite(0x18, an, 8); }
        public uint WriteAksv(byte[] aksv) { return PortWrite(0x10, aksv, 5); }

        public uint ReadBksv(ref ulong bksv)
        {
            byte[] buf = new byte[8];
            uint status = PortRead(0x00, buf, 5);
            bksv = BitConverter.ToUInt64(buf, 0);
            return status;
        }

        public uint ReadRip(ref uint rip, uint bShortRead)
        {
            byte[] buf = new byte[2];
            uint status = PortRead(0x08, buf, 2);
            rip = (uint)(buf[0] | (buf[1] << 8));
            return status;
        }

        public uint ReadRipInit(uint bShortRead) { return 0; }
        public uint ReadRipDDCStart(uint bShortRead) { return 0; }

        public uint ReadRipFromFiFo(ref uint r0p)
        {
            return ReadRip(ref r0p, 1);
        }

        public uint ddc_abort() { return 0; }
        public uint clear_ddc_fifo() { return 0; }
    }
}
