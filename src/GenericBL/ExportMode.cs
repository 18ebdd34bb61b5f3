namespace LORVETRO.GenericBL
{
    /// <summary>How the EQSIP run sends its orders: a manual file export, files to the managers' folders, or the OMS queue.</summary>
    public enum ExportMode
    {
        EXPORT_EXCEL = 1,
        AUTO = 2,
        MSMQ = 3
    }
}
