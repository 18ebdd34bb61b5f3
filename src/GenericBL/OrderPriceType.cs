namespace LORVETRO.GenericBL
{
    /// <summary>How an EQSIP order is priced: at market, or at the buffered last traded or last close price.</summary>
    public enum OrderPriceType
    {
        MKT = 1,
        LTP = 2,
        LCP = 3
    }
}
