namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The "data" part of a default column template sent to the cache service:
    /// {"sColumnPreference": value}, the shape RedisDataUpdate.SyncColumnPreference sends too.
    /// </summary>
    public class Data<T>
    {
        public Data(T value)
        {
            sColumnPreference = value;
        }

        public T sColumnPreference { get; set; }
    }
}
