namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The front ends a connection template serves, by the number callers send (the numbers of
    /// the front-end master, tbl_WAMasterFrontEndType).
    /// </summary>
    public enum FrontendType
    {
        InternetBooking = 1,
        DIET = 2,
        TWS = 3,
        CNT = 4,
        RIBBON = 5
    }
}
