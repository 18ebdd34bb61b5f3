namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The front ends a connection template serves, by the number callers send.
    /// </summary>
    public enum FrontendType
    {
        InternetBooking = 1,
        DIET = 2,
        RIBBON = 3,
        CNT = 4,
        TWS = 5
    }
}
