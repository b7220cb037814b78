namespace AuthClient
{
    /// <summary>
    /// The authentication scheme value
    /// </summary>
    public static class AuthenticationScheme
    {
        /// <summary>
        /// The bearer scheme value
        /// </summary>
        public const string BearerScheme = "Bearer";
    }
}
