namespace HDCP2xBasic
{
    /// <summary>
    /// The key set of the TE (Set_SourceTestKey): facsimile key set 0 or 1, or E_None for the
    /// production keys (UseTestKey = 0).
    /// </summary>
    public enum _E_testkey
    {
        E_Facsimile_0,
        E_Facsimile_1,
        E_None
    }
}
