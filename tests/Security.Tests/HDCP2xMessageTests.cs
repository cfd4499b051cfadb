/*
 * Checks single HDCP 2.x message steps of the core against values computed here with .NET's AES
 * and HMAC-SHA256 from the HDCP 2.2 derivations, and checks what the sink, repeater-sink and
 * source dispatchers load or refuse. Core places the source, sink and extsource engines on a fresh
 * board. Exchange then puts the nonces and capabilities where the AKE messages leave them. Each
 * test writes its keys into the AHB image or private fields before calling one step; fields get
 * clones of the shared static arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using FXLibrary;
using HDCP2xBasic;
using Xunit;

// HDCP 2.x messages and dispatchers (003) on the in-memory board, against values computed here
// from the HDCP 2.2 definitions; only paths that log nothing (the log is WPF).
public class HDCP2xMessageTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Eight-byte nonces; rtx || rrx forms the 16-byte AES block used by the pairing and
    /// key-derivation tests.
    /// </summary>
    static readonly byte[] rtx = { 0x18, 0xfa, 0xe4, 0x20, 0x6a, 0xfb, 0x51, 0x49 };
    static readonly byte[] rrx = { 0x3b, 0xa0, 0xbe, 0xde, 0x0c, 0x46, 0xa9, 0x91 };
    static readonly byte[] km = Enumerable.Range(0x40, 16).Select(i => (byte)i).ToArray();
    static readonly byte[] kd = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();

    static void Set(object obj, string name, object value)
    {
        obj.GetType().GetField(name, Any).SetValue(obj, value);
    }

    static (FX2intf, hdcp2xTE_core) Core()
    {
        var board = new FX2intf();
        var core = new hdcp2xTE_core();
        core.FXintf = board;
        core.set_base_addr(board, 0x1000, ref core.source);
        core.set_base_addr(board, 0x3000, ref core.sink);
        core.set_base_addr(board, 0x5000, ref core.extsource);
        return (board, core);
    }

    static byte[] Ahb(FX2intf board, uint ahb_sel, uint addr, int size)
    {
        return board.Ahb[ahb_sel].Skip((int)addr).Take(size).ToArray();
    }

    /// <summary>
    /// ECB on one 16-byte block with no padding is the bare AES block function that the HDCP
    /// derivations use; key and block must both be 16 bytes.
    /// </summary>
    static byte[] Aes128(byte[] key, byte[] block)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.EncryptEcb(block, PaddingMode.None);
        }
    }

    // rtx || TxCaps in the AKE_Init buffer, rrx and RxCaps where AKE_Send_Cert leaves them
    static void Exchange(FX2intf board, uint ahb)
    {
        uint init = hdcp2xTE_core.msg_base_addr[2];
        board.AHB_write_array(ahb, init, 8, rtx);
        // TxCaps 02 00 00 follows rtx in the AKE_Init buffer, while RxCaps 02 00 01 sits at its
        // own address.
        board.AHB_write_array(ahb, init + 8, 3, new byte[] { 0x02, 0x00, 0x00 });
        board.AHB_write_array(ahb, hdcp2xTE_core.Rrx_addr, 8, rrx);
        board.AHB_write_array(ahb, hdcp2xTE_core.RxCaps_addr, 3, new byte[] { 0x02, 0x00, 0x01 });
    }

    [Fact]
    public void SinkSendsHPrimeOverRtxRxCapsTxCapsWithKd()
    {
        var (board, core) = Core();
        uint ahb = core.sink.ahb_sel;
        Exchange(board, ahb);
        board.AHB_write_array(ahb, hdcp2xTE_core.dkey0_addr, 32, kd);

        Assert.Equal(0u, core.AKE_Send_H_prime("tx", core.sink, 0));

        // Receiver caps come before transmitter caps in the hashed input: rtx, then 02 00 01, then
        // 02 00 00.
        byte[] h = HMACSHA256.HashData(kd, rtx.Concat(new byte[] { 0x02, 0x00, 0x01, 0x02, 0x00, 0x00 }).ToArray());
        Assert.Equal(h, Ahb(board, ahb, hdcp2xTE_core.msg_base_addr[7], 32));
        // 32 payload bytes above message id 7, that is 0x2007.
        Assert.Equal((32u << 8) | 7, board.wregRead(core.sink.regbase + hdcp2xTE_core.TXMSG_RADDR));
    }

    [Fact]
    public void SinkSendsLPrimeOverRnWithKdXorRrx()
    {
        var (board, core) = Core();
        uint ahb = core.sink.ahb_sel;
        byte[] rn = { 1, 2, 3, 4, 5, 6, 7, 8 };
        Exchange(board, ahb);
        board.AHB_write_array(ahb, hdcp2xTE_core.dkey0_addr, 32, kd);
        board.AHB_write_array(ahb, hdcp2xTE_core.Rn_addr, 8, rn);
        Set(core, "lv_LC_Send_L_prime_r8051", 0u);

        Assert.Equal(0u, core.LC_Send_L_prime("tx", core.sink, 0));

        // Only bytes 24 to 31 of kd are XORed with rrx; for example, byte 24 becomes 25 ^ 0x3b =
        // 0x22.
        byte[] key = kd.Select((b, i) => i < 24 ? b : (byte)(b ^ rrx[i - 24])).ToArray();
        Assert.Equal(HMACSHA256.HashData(key, rn), Ahb(board, ahb, hdcp2xTE_core.L_prime_addr, 32));
    }

    [Fact]
    public void SinkSendsPairingInfoAsKmXorAesOfMWithKh()
    {
        var (board, core) = Core();
        uint ahb = core.sink.ahb_sel;
        byte[] kprivrx = Enumerable.Range(0, 320).Select(i => (byte)(i * 7)).ToArray();
        Exchange(board, ahb);
        board.AHB_write_array(ahb, hdcp2xTE_core.PrvKey_addr, 320, kprivrx);
        // A clone, so whatever the core does with its Km leaves the shared km intact for the
        // expected value.
        Set(core, "Km", (byte[])km.Clone());

        Assert.Equal(0u, core.AKE_Send_Pairing_Info("tx", core.sink, 0));

        // kh is the second half of SHA-256 over the 320-byte private key.
        byte[] kh = SHA256.HashData(kprivrx).Skip(16).ToArray();
        // AES with kh over rtx || rrx, XORed with km, gives the 16 bytes the pairing message must
        // carry.
        byte[] ekh = Aes128(kh, rtx.Concat(rrx).ToArray()).Select((b, i) => (byte)(b ^ km[i])).ToArray();
        Assert.Equal(ekh, Ahb(board, ahb, hdcp2xTE_core.msg_base_addr[8], 16));
    }

    [Fact]
    public void SourceStepsDeriveKdFromStoredKmAndSendEdkeyOfKs()
    {
        var (board, core) = Core();
        uint ahb = core.source.ahb_sel;
        byte[] ks = Enumerable.Range(0x90, 16).Select(i => (byte)i).ToArray();
        byte[] rn = { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
        Exchange(board, ahb);
        // The stored-km step reads its pairing state from these fields, and each field gets a
        // clone of the shared arrays.
        Set(core, "g_Paired", true);
        Set(core, "Paired_Km", (byte[])km.Clone());
        Set(core, "Rrx", (byte[])rrx.Clone());
        Set(core, "Ks", (byte[])ks.Clone());

        Assert.Equal(0u, core.TE_CallSourceFunc((uint)FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX, "tx", core.source, 0));

        // dkey_i = AES(km XOR rn, rtx || (rrx XOR i)), rn = 0 during AKE
        byte[] block = rtx.Concat(rrx).ToArray();
        byte[] dkey0 = Aes128(km, block);
        // Flips the last byte of rrx to counter 1 for dkey1; the two derived keys fill 32 bytes
        // from dkey0_addr.
        block[15] ^= 1;
        byte[] dkey1 = Aes128(km, block);
        Assert.Equal(dkey0.Concat(dkey1).ToArray(), Ahb(board, ahb, hdcp2xTE_core.dkey0_addr, 32));

        Set(core, "Rn", (byte[])rn.Clone());
        Assert.Equal(0u, core.TE_CallSourceFunc((uint)FuncList_Indx.FORWARD_LC_INIT_TX, "tx", core.source, 0));

        // Edkey(ks) = ks XOR (dkey2 XOR (0^64 || rrx)), dkey2 with km XOR (0^64 || rn)
        byte[] key = km.Select((b, i) => i < 8 ? b : (byte)(b ^ rn[i - 8])).ToArray();
        // The LC step mixes rn into the low 8 bytes of km. block[15] holds rrx[7] ^ 1, so ^ 3
        // leaves rrx[7] ^ 2, the counter for dkey2.
        block[15] ^= 3;
        byte[] dkey2 = Aes128(key, block);
        byte[] edkey = ks.Select((b, i) => (byte)(b ^ dkey2[i] ^ (i < 8 ? 0 : rrx[i - 8]))).ToArray();
        Assert.Equal(edkey, Ahb(board, ahb, hdcp2xTE_core.Edkey_Ks_addr, 16));
        // The cipher gets ks in the clear, next to the encrypted copy in the message.
        Assert.Equal(ks, Ahb(board, ahb, hdcp2xTE_core.Cipher_Ks_addr, 16));
    }

    [Fact]
    public void StoredKmToAnUnpairedReceiverIsUndefinedRxId()
    {
        var (board, core) = Core();
        // Refused while g_Paired is false.
        Assert.Equal(hdcp2xTE_core.Error_undef_RxID, core.TE_CallSourceFunc((uint)FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX, "tx", core.source, 0));

        // paired, but the certificate now comes from another receiver
        Set(core, "g_Paired", true);
        board.AHB_write_array(core.source.ahb_sel, hdcp2xTE_core.Certrx_Rx_ID, 5, new byte[] { 1, 2, 3, 4, 5 });
        Assert.Equal(hdcp2xTE_core.Error_undef_RxID, core.TE_CallSourceFunc((uint)FuncList_Indx.FORWARD_AKESENDCERT_STORED_TX, "tx", core.source, 0));
        // A zero TX message register shows that the refused step queued no message.
        Assert.Equal(0u, board.wregRead(core.source.regbase + hdcp2xTE_core.TXMSG_RADDR));
    }

    [Fact]
    public void SinkDispatcherLoadsTheReceiverScriptAndRefusesUnknownSteps()
    {
        var (board, core) = Core();
        Assert.Equal(0u, core.TE_CallSinkFunc((uint)SinkFunc_Indx.Rx_Process_Main, "", 0, 1));
        var actions = (Dictionary<string, uint[]>)core.GetType().GetField("sink_Action_list", Any).GetValue(core);
        // The ids match the message slots of the earlier tests: 7 for H' and 8 for pairing info.
        Assert.Equal(new uint[] { 10 }, actions["LC_Init"]);      // answered with LC_Send_L_prime
        Assert.Equal(new uint[] { 7, 8 }, actions["AKE_No_Stored_km"]);
        // 99 is past every index, and an out-of-range index returns 1.
        Assert.Equal(1u, core.TE_CallSinkFunc(99, "", 0, 1));
    }

    [Fact]
    public void RepeaterSinkDispatcherClearsTheSideHandshakeAndRefusesUnknownSteps()
    {
        var (board, core) = Core();
        Assert.Equal(0u, core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.reset_side_rx_cr, "", 0, 1));
        uint rx_done_ready = (1u << hdcp2xTE_core.SIC_RX_DONE) | (1u << hdcp2xTE_core.SIC_RX_READY);
        // RESET with both the done and ready bits lands on the extsource engine's side-info
        // register.
        Assert.Equal(hdcp2xTE_core.RESET | rx_done_ready, board.wregRead(core.extsource.regbase + hdcp2xTE_core.SIDE_INFO_CR));
        Assert.Equal(1u, core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.repeater_DownFunc_Max, "", 0, 1));
    }

    [Fact]
    public void RepeaterUpstreamStepsSetTheChecksOfTheirItems()
    {
        var (board, core) = Core();
        // Set to true first, so the false read after NO_RXID_LIST_CHECK shows that this step
        // cleared it.
        core.set_checkReceiverId_List(true);
        foreach (var step in new[] { FuncList_Indx.SET_CHECK_NOT_RCVLIST, FuncList_Indx.SET_SMNG_PARALLEL, FuncList_Indx.NO_RXID_LIST_CHECK })
            Assert.Equal(0u, core.TE_CallSourceFunc((uint)step, "tx", core.source, 0));

        // SET_CHECK_NOT_RCVLIST and SET_SMNG_PARALLEL each leave 1 in their field.
        Assert.Equal(1u, (uint)core.GetType().GetField("lv_check_not_RCVList", Any).GetValue(core));
        Assert.Equal(1u, (uint)core.GetType().GetField("lv_smng_parallel", Any).GetValue(core));
        Assert.False((bool)core.GetType().GetField("bCheckReceiverId_List", Any).GetValue(core));
    }
}
