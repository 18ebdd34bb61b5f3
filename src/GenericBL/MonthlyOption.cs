namespace LORVETRO.GenericBL
{
    /// <summary>How a monthly EQSIP installment is dated: a date of the month, or the n-th weekday.</summary>
    public enum MonthlyOption
    {
        SPECIFIC_DATE = 1,
        NUMBER_DAYID_MONTH = 2
    }
}
