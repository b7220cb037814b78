/*
 * Carries a UserAuthError alongside a UserProfileRecord; both are assigned only at object
 * initialization.
 */
using UserAuth.Users;

namespace UserAuth.Errors
{
    /// <summary>
    /// Record equality compares the two stored fields.
    /// </summary>
    public record UserProfileResultRecord
    {
        private readonly UserAuthError _error;
        private readonly UserProfileRecord _userProfile;

        public UserAuthError Error
        {
            get => _error;
            init => _error = value;
        }

        public UserProfileRecord UserProfile
        {
            get => _userProfile;
            init => _userProfile = value;
        }
    }
}
