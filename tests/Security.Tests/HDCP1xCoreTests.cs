/*
 * Checks the HDCP 1.x core by what it leaves behind: PLL words in the board's I2C image, recorder
 * counters and timing results, keys read from a key file, and registers and AHB constants after
 * init. The helpers below reach private members by name through reflection, so a renamed member
 * fails at run time with a null reference rather than at compile time. Each test builds its own
 * board and core, so no state crosses tests.
 */
using System;
using System.IO;
using System.Reflection;
using FXLibrary;
using HDCP1xBasic;
using Xunit;

// HDCP 1.x core (002) on the in-memory board; only paths that log nothing (the log is WPF).
public class HDCP1xCoreTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Invoke does not turn an int argument into a uint parameter, so callers write unsigned
    /// literals such as 0u. An exception thrown inside the method arrives wrapped in
    /// TargetInvocationException.
    /// </summary>
    static object Call(object obj, string name, params object[] args)
    {
        return obj.GetType().GetMethod(name, Any).Invoke(obj, args);
    }

    static void Set(object obj, string name, object value)
    {
        obj.GetType().GetField(name, Any).SetValue(obj, value);
    }

    /// <summary>
    /// The cast unboxes, so T must be the field's exact type, as in Get&lt;uint&gt; for the
    /// counters and Get&lt;ulong&gt; for TxKsv.
    /// </summary>
    static T Get<T>(object obj, string name)
    {
        return (T)obj.GetType().GetField(name, Any).GetValue(obj);
    }

    [Fact]
    public void ClockProgramsThePllWordsOverI2c()
    {
        var board = new FX2intf();
        var clock = new Clock(board, new hdcp1xTE_core());

        clock.clockSyncSet(0x212, 27000, 74250, 148500);

        // The first argument of clockSyncSet sits above the low byte of the I2C key: (0x212 << 8)
        // | 0xD2 = 0x212D2.
        byte[] synth = board.I2c[(0x212u << 8) | 0xD2];
        // 27 MHz = 24 MHz * 18/16, divided by 7: Q = 14, P = 126/2 - 3 = 60, LF 0, PO 0
        Assert.Equal(new byte[] { 14, 60, 0x40 }, new[] { synth[0x55], synth[0x56], synth[0x57] });
        // 74.25 MHz = 24 MHz * 99/32 (x2): Q = 30, P = 96; 148.5 MHz = 24 MHz * 99/16: Q = 14, P = 46, PO 1
        Assert.Equal(new byte[] { 30, 96, 0x40 }, new[] { synth[0x11], synth[0x12], synth[0x13] });
        // 0x44 differs from 0x40 only in bit 2, the PO 1 named above.
        Assert.Equal(new byte[] { 14, 46, 0x44 }, new[] { synth[0x14], synth[0x15], synth[0x16] });
        Assert.Equal(new byte[] { 7, 2, 1 }, new[] { synth[0x08], synth[0x0A], synth[0x0C] });
    }

    [Fact]
    public void RecordedRepeaterAuthenticationPassesTheTimingChecks()
    {
        var core = new hdcp1xTE_core();
        // Times are written as multiples of ms, so 150 * ms is 7,500,000 in the unit ParseAction
        // takes.
        uint ms = 50000;
        // Each byte is one ParseAction call, and all bytes of a message share one time. The offset
        // plus i goes in the top byte over the low 0x5A, so the 8 An bytes run from 0x1800005A to
        // 0x1F00005A.
        void Ddc(uint offset, uint time, int bytes = 1)
        {
            for (uint i = 0; i < bytes; i++)
                Call(core, "ParseAction", ((offset + i) << 24) | 0x5A, time, 0u, 0u, 0u, true);
        }
        Call(core, "ActionInit");
        Ddc(0x40, 0);              // Bcaps
        Ddc(0x18, 1 * ms, 8);      // An
        Ddc(0x10, 2 * ms, 5);      // Aksv
        Ddc(0x08, 150 * ms, 2);    // R0'
        Ddc(0x40, 300 * ms);       // Bcaps (READY)
        Ddc(0x41, 310 * ms, 2);    // Bstatus
        Ddc(0x43, 320 * ms, 5);    // KSV FIFO
        Ddc(0x20, 330 * ms, 20);   // V'
        Ddc(0x08, 2000 * ms, 2);   // Ri'
        Ddc(0x08, 4000 * ms, 2);   // Ri'

        // The 8 An bytes give a count of 1, and the three two-byte reads at 0x08 give a RipCount
        // of 2, so neither counter goes by byte.
        Assert.Equal(1u, Get<uint>(core, "g_WriteAnCount"));
        Assert.Equal(2u, Get<uint>(core, "RipCount"));
        Assert.Equal(0u, (uint)Call(core, "CheckingTiming", 1u << 3, 1u, false, 1u));
        Assert.Equal(0u, (uint)Call(core, "sink_1B_01_TimingChecking", 1u, 1u));
    }

    [Fact]
    public void LoadOtpReadsAksvAndTheFortyKeysOfTxKeyBin()
    {
        var core = new hdcp1xTE_core();
        Set(core, "g_mode", "source");
        byte[] file = new byte[312];
        for (int i = 0; i < file.Length; i++) file[i] = (byte)i;
        string path = Path.Combine(Path.GetTempPath(), "TxKey-" + Guid.NewGuid() + ".bin");
        File.WriteAllBytes(path, file);
        try
        {
            Assert.Equal(0u, core.load_otp(path, 0));
        }
        finally
        {
            File.Delete(path);
        }

        // Offsets 4 to 8, read little-endian, give TxKsv; chAksv keeps the same five bytes in file
        // order.
        Assert.Equal(0x0807060504UL, Get<ulong>(core, "TxKsv"));
        Assert.Equal(new byte[] { 4, 5, 6, 7, 8 }, Get<byte[]>(core, "chAksv"));
        ulong[] keys = Get<ulong[]>(core, "TxKey");
        Assert.Equal(0x1211100F0E0D0CUL, keys[0]);
        // Keys are 7 bytes each from offset 12. Key 39 starts at 12 + 39 * 7 = 285, whose byte
        // value wraps to 0x1D, and it ends at 291, inside the 312-byte file.
        Assert.Equal(0x232221201F1E1DUL, keys[39]);
    }

    [Fact]
    public void InitProgramsMessageBuffersAndConstantTableOfBothEngines()
    {
        var board = new FX2intf();
        var core = new hdcp1xTE_core();
        // The core gets its board, and both engines get base addresses, before init; the
        // assertions read back what init wrote.
        core.FXintf = board;
        core.set_base_addr(board, 0x1000, ref core.source);
        core.set_base_addr(board, 0x3000, ref core.sink);

        Assert.Equal(0u, core.init(""));

        // For each engine, ToUInt32 reads the 4 bytes at 0x0500 of its AHB image little-endian, so
        // dkey0_addr fills the low half and must fit in 16 bits for the OR to match.
        foreach (var dev in new[] { core.source, core.sink })
        {
            // AKE_Send_Cert buffer (kind 3): 13-bit base packed twice
            Assert.Equal((0x0020u << 16) | 0x0020u, board.wregRead(dev.regbase + 0x23));
            // constant word 0: dkey0 address low, Rrx address high
            Assert.Equal(hdcp1xTE_core.dkey0_addr | (0x0550u << 16), BitConverter.ToUInt32(board.Ahb[dev.ahb_sel], 0x0500));
        }
    }
}
