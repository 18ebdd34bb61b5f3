namespace LORVETRO.UserBL
{
    /// <summary>
    /// The admin user a page or job acts for.
    /// </summary>
    public class AdminUser
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
    }
}
