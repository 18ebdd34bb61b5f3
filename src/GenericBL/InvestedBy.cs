namespace LORVETRO.GenericBL
{
    /// <summary>What an EQSIP order's invested value counts: shares, money, or money by ORM.</summary>
    public enum InvestedBy
    {
        Quantity = 1,
        Amount = 2,
        ORM = 3
    }
}
