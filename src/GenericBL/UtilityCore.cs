namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared enumerations.
    /// </summary>
    public class UtilityCore
    {
        /// <summary>
        /// The trading host's (mapped) market segment ids, one bit each: NSE cash 1, BSE cash 8,
        /// MSE cash 512 ...
        /// </summary>
        public enum MarketSegments
        {
            MCX_FUTURES = 32,
            NCDEX_FUTURES = 64
        }
    }
}
