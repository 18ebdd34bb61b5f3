namespace LORVETRO.GenericBL
{
    /// <summary>Market segment ids of the exchanges.</summary>
    public enum Market
    {
        NSE = 1,
        BSE = 8,
        MSE = 512
    }
}
