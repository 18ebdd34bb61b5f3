namespace LORVETRO.GenericBL
{
    /// <summary>Side of an EQSIP order; 1 and 2 are the values stored with the orders.</summary>
    public enum TransactionType
    {
        BUY = 1,
        SELL = 2
    }
}
