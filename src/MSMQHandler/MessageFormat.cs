namespace MSMQHandler
{
    /// <summary>
    /// How OrdrEQueuewriter puts a message body on its queue. FormatName and GPB write the bytes as
    /// they are (the raw body a native reader takes); Binary writes them through
    /// BinaryMessageFormatter.
    /// </summary>
    public enum MessageFormat
    {
        FormatName = 1,
        Binary = 2,
        GPB = 3
    }
}
