namespace AppService.Controllers
{
    /// <summary>
    /// Role names that the controllers' [Authorize] attributes require.
    /// </summary>
    public static class UserRoles
    {
        public const string Admin = "Admin";
    }
}
