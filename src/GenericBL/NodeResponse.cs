namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The answer of the cache service: whether it did what was asked, its message and code, and
    /// the data a read returns (a JSON token once deserialised).
    /// </summary>
    public class NodeResponse
    {
        public bool isSuccess { get; set; }
        public object message { get; set; }
        public object code { get; set; }
        public object data { get; set; }
    }
}
