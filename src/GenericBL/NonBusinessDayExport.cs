namespace LORVETRO.GenericBL
{
    /// <summary>Whether EQSIP installments may fall on non-business days.</summary>
    public enum NonBusinessDayExport
    {
        NO = 0,
        YES = 1
    }
}
