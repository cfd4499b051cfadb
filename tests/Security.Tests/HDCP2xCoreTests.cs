/*
 * Checks the HDCP 2.x core's repeater and stream-management messages by recomputing their HMACs
 * with .NET's HMACSHA256. The results are compared with what the core writes into the board's AHB
 * image and registers; the reconnect path and the version setting are checked too. Private fields
 * are set and read by name through reflection. SinkCore gives each test a fresh board with the
 * source and sink engines placed, so nothing carries between tests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using FXLibrary;
using HDCP2xBasic;
using Xunit;

// HDCP 2.x core (003) on the in-memory board; only paths that log nothing (the log is WPF).
public class HDCP2xCoreTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Set(object obj, string name, object value)
    {
        obj.GetType().GetField(name, Any).SetValue(obj, value);
    }

    static T Get<T>(object obj, string name)
    {
        return (T)obj.GetType().GetField(name, Any).GetValue(obj);
    }

    static (FX2intf, hdcp2xTE_core) SinkCore()
    {
        var board = new FX2intf();
        var core = new hdcp2xTE_core();
        core.FXintf = board;
        core.set_base_addr(board, 0x1000, ref core.source);
        core.set_base_addr(board, 0x3000, ref core.sink);
        return (board, core);
    }

    /// <summary>
    /// Copies size bytes from byte offset addr of one AHB image; a range past the end comes back
    /// shorter rather than throwing.
    /// </summary>
    static byte[] Ahb(FX2intf board, uint ahb_sel, uint addr, int size)
    {
        return board.Ahb[ahb_sel].Skip((int)addr).Take(size).ToArray();
    }

    [Fact]
    public void ReceiverIdListSendsRxInfoSeqNumVAndTheFirstHalfOfV()
    {
        var (board, core) = SinkCore();
        byte[] kd = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        byte[] ids = { 0x11, 0x12, 0x13, 0x14, 0x15, 0x21, 0x22, 0x23, 0x24, 0x25 };
        uint ahb = core.sink.ahb_sel;
        board.AHB_write_array(ahb, hdcp2xTE_core.dkey0_addr, 32, kd);
        // Copies into the core's existing list array, so that array must hold at least these 10
        // bytes.
        Array.Copy(ids, Get<byte[]>(core, "g_ReceiverID_List"), ids.Length);
        Set(core, "lv_CASCADE_DEPTH", 1u);
        Set(core, "lv_DEVICE_COUNT", 2u);
        Set(core, "Seq_num_V", 0x010203u);

        Assert.Equal(0u, core.RepeaterAuth_Send_ReceiverID_List("tx", core.sink, 0));

        // depth 1, count 2: RxInfo 0x0220, big-endian; seq_num_V sent before it is bumped
        byte[] rxInfo = Ahb(board, ahb, hdcp2xTE_core.RxInfo_addr, 2);
        byte[] seqNumV = Ahb(board, ahb, hdcp2xTE_core.Seq_num_V_addr, 3);
        // Depth 1 shifted to bit 9 gives 0x200 and count 2 shifted to bit 4 gives 0x20, stored
        // high byte first.
        Assert.Equal(new byte[] { 0x02, 0x20 }, rxInfo);
        Assert.Equal(new byte[] { 0x01, 0x02, 0x03 }, seqNumV);
        // The field ends one higher, 0x010203 + 1, while the message carried the old value.
        Assert.Equal(0x010204u, Get<uint>(core, "Seq_num_V"));
        // V is HMAC-SHA256 keyed with kd over the ID list, RxInfo and seq_num_V in that order. All
        // 32 bytes go to V_ref_addr, but only the first 16 go into the message.
        byte[] v = new HMACSHA256(kd).ComputeHash(ids.Concat(rxInfo).Concat(seqNumV).ToArray());
        Assert.Equal(v, Ahb(board, ahb, hdcp2xTE_core.V_ref_addr, 32));
        Assert.Equal(v.Take(16).ToArray(), Ahb(board, ahb, hdcp2xTE_core.V_prime_addr, 16));
        // message 12 with 21 + 2 * 5 payload bytes, then the repeater request cleared
        Assert.Equal((31u << 8) | 12, board.wregRead(core.sink.regbase + hdcp2xTE_core.TXMSG_RADDR));
        // An equality check, so no other bit of the register may be set.
        Assert.Equal(1u << hdcp2xTE_core.CR_REPEATER_REQ, board.wregRead(core.sink.regbase + hdcp2xTE_core.C_RADDR));
    }

    [Fact]
    public void StreamManageHmacFindsItsOperandsThroughTheConstantTableOfReInit()
    {
        var (board, core) = SinkCore();
        Assert.Equal(0u, core.re_init());
        uint ahb = core.sink.ahb_sel;
        // AKE_Send_Cert buffer (kind 3): 13-bit base packed twice
        Assert.Equal((0x0020u << 16) | 0x0020u, board.wregRead(core.sink.regbase + 0x23));

        byte[] kd = Enumerable.Range(100, 32).Select(i => (byte)i).ToArray();
        byte[] streams = { 0x00, 0x00, 0x01, 0x01 };
        byte[] seqNumM = { 0x00, 0x00, 0x07 };
        board.AHB_write_array(ahb, hdcp2xTE_core.dkey0_addr, 32, kd);
        board.AHB_write_array(ahb, hdcp2xTE_core.K_addr, 2, new byte[] { 0x00, 0x02 });
        board.AHB_write_array(ahb, hdcp2xTE_core.RepeaterAuth_Stream_ID_Type_addr, 4, streams);
        board.AHB_write_array(ahb, hdcp2xTE_core.Seq_num_M_addr, 3, seqNumM);

        // Runs the M computation directly; re_init above had to return 0 first.
        core.sink.CAU.hmac_sha_MIrqPreSet();

        // The key is SHA-256 of kd, not kd itself, and the data is the stream list followed by
        // seq_num_M.
        byte[] m = new HMACSHA256(SHA256.HashData(kd)).ComputeHash(streams.Concat(seqNumM).ToArray());
        Assert.Equal(m, Ahb(board, ahb, hdcp2xTE_core.hmac_result_addr, 32));
    }

    [Fact]
    public void ReconnectAfterTheHardwareTimedHpdPulseInitialisesTheReceiverAgain()
    {
        var (board, core) = SinkCore();
        core.Set_HPD_time(1);
        uint rxReady = hdcp2xTE_core.SET | (1u << hdcp2xTE_core.SIC_RX_READY);
        uint sideInfo = core.extsource.regbase + hdcp2xTE_core.SIDE_INFO_CR;

        // the pulse leaves the connected bit set: the 1.x form does nothing more
        core.hdmi_disconnected(core.sink, 1);
        // The two-argument connect after the pulse leaves the extsource side-info register at 0.
        core.hdmi_connected(core.sink, 0);
        Assert.Equal(0u, board.wregRead(sideInfo));

        // the 2.x reconnect (sink_1A_03..06, 1A-12, 1B-07) signals rx ready again
        core.hdmi_connected(core.sink, 0, 1, 1);
        // The four-argument form writes SET with the ready bit and nothing else, since equality is
        // tested.
        Assert.Equal(rxReady, board.wregRead(sideInfo));
    }

    [Fact]
    public void ReportTitleVersionIsTheOneTheSettingsSet()
    {
        var core = new hdcp2xTE_core();
        core.Set_TE_VERSION("3.1");
        // The string is stored as given.
        Assert.Equal("3.1", core.g_2xTE_VERSION);
    }
}
