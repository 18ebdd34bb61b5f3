namespace LORVETRO.GenericBL
{
    /// <summary>Status ids of an EQSIP order (6, stopped, is tested as a number).</summary>
    public enum OrderStatus
    {
        Active = 1,
        Pause = 2,
        Completed = 3
    }
}
