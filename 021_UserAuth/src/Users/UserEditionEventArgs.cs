#pragma warning disable IDE0290

using System;

namespace UserAuth.Users;


/// <summary>
/// Used when user is added or removed, or a user targets is edited
/// </summary>
public class UserEditionEventArgs : EventArgs
{
    /// <see cref="UserEditionEventArgs"/>
    public UserEditionEventArgs(UserOperation operation, UserProfileRecord userProfile)
    {
        // Both values are fixed once set here, since the setters are private. Neither is checked,
        // so a null profile is stored as given.
        Operation = operation;
        UserProfile = userProfile;
    }

    /// <summary>
    /// Operation that has been performed on account
    /// </summary>
    public UserOperation Operation { get; private set; }

    /// <summary>
    /// User profile for the user + included roles affected by change
    /// </summary>
    public UserProfileRecord UserProfile { get; private set; }
}
