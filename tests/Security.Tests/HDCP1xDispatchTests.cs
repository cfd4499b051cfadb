using System.Reflection;
using FXLibrary;
using HDCP1xBasic;
using Xunit;

// Item dispatchers of the HDCP 1.x core (002) on the in-memory board. Every test body logs
// (WPF), so only the paths that log nothing run here: unknown indexes, the handshake items of
// the repeater sink list and the MHL skip of the 2C-04 encryption-position tests.
public class HDCP1xDispatchTests
{
    static hdcp1xTE_core Core(FX2intf board)
    {
        var core = new hdcp1xTE_core();
        core.FXintf = board;
        core.set_base_addr(board, 0x1000, ref core.source);
        core.set_base_addr(board, 0x3000, ref core.sink);
        core.set_base_addr(board, 0x5000, ref core.extsource);
        return core;
    }

    [Fact]
    public void TransmitterSinkDispatcherRejectsAnIndexBeyondTheList()
    {
        var core = Core(new FX2intf());

        Assert.Equal(1u, core.TE_CallSinkFunc((uint)SinkFunc_Indx.sink_Func_Max, "", 0, 1));
    }

    [Fact]
    public void RepeaterSourceDispatcherRejectsAnIndexBeyondTheList()
    {
        var core = Core(new FX2intf());

        Assert.Equal(1u, core.TE_CallRepeaterSourceFunc((uint)Repeater_UpFunc_Indx.RepUp_MsgBox + 1, "tx", core.source, 10000));
    }

    [Fact]
    public void RepeaterSinkDispatcherRunsTheSideReadyItemAndLeavesTheHandshakeToTheOtherSide()
    {
        var board = new FX2intf();
        var core = Core(board);
        board.wregWrite(hdcp1xTE_core.ext_source_inter_board_addr, hdcp1xTE_core.source_test_done);

        Assert.Equal(0u, core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.set_side_rx_ready, "", 0, 1));

        Assert.Equal(hdcp1xTE_core.source_test_done, board.wregRead(hdcp1xTE_core.ext_source_inter_board_addr));
        Assert.Equal(hdcp1xTE_core.SET | 1u << hdcp1xTE_core.SIC_RX_READY, board.wregRead(0x5000 + hdcp1xTE_core.SIDE_INFO_CR));
        Assert.Equal(1u, core.TE_CallRepeaterSinkFunc((uint)Repeater_DownFunc_Indx.repeater_DownFunc_Max, "", 0, 1));
    }

    [Fact]
    public void EncryptionPositionTestIsSkippedForMhl()
    {
        var core = Core(new FX2intf());
        core.Set_DEVICE((uint)_E_devName.MHL);
        MethodInfo test = typeof(hdcp1xTE_core).GetMethod("source_2C_04e_test", BindingFlags.Instance | BindingFlags.NonPublic);

        Assert.Equal(hdcp1xTE_core.Error_skip_test, (uint)test.Invoke(core, new object[] { 0u, 0u, 1u }));
    }
}
