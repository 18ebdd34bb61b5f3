namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// The SSO server's answer: whether it did what was asked, and its message.
    /// </summary>
    public class SSOResponse
    {
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
    }
}
