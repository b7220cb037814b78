/*
 * Stores user profiles in a dictionary keyed by string, created empty by the constructor.
 */
using System.Collections.Generic;
using UserAuth.Users;

namespace UserAuth.Users
{
    public record UsersProfileData
    {
        private readonly Dictionary<string, UserProfileRecord> _profiles;

        public Dictionary<string, UserProfileRecord> Profiles
        {
            get => _profiles;
            // An initializer runs after the constructor and replaces that empty dictionary.
            init => _profiles = value;
        }

        public UsersProfileData()
        {
            _profiles = new Dictionary<string, UserProfileRecord>();
        }
    }
}
