namespace LORVETRO.GenericBL
{
    /// <summary>
    /// EQSIP order file layout: one common file, or exchange-specific files. The three exchange
    /// members carry the Market value of their exchange, which the export switches on.
    /// </summary>
    public enum CSVStructureType
    {
        Common = 1,
        Exchange_Specific = 2,
        Exchange_Specific_NSEFUT = 1,
        Exchange_Specific_BSE = 8,
        Exchange_Specific_MSEI = 512
    }
}
