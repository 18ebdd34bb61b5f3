namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
    }
}
