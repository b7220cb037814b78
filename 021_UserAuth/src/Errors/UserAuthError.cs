/*
 * Lists the results of the user store operations; NoChange is the only negative value, so callers
 * cannot treat "not negative" as success.
 */
namespace UserAuth.Errors;

/// <summary>
/// Result of the user store operations; <see cref="UserAuthErrorExtension.IsSuccess"/> counts
/// NoChange and None as success.
/// </summary>
public enum UserAuthError
{
    NoChange = -1,
    None = 0,
    Success = None,
    UsernameNull,
    UsernameEmpty,
    UsernameNotFound,
    UsernameIsReserved,
    UsernameDuplicate,
    UsernameHasWhiteSpace,
    FirstNameNull,
    LastNameNull,
    RoleNotDefined,
    RoleMustBeAdmin,
    TooManyUsers,
    PasswordNull,
    PasswordNotConform,
    PasswordValidation,
    PasswordChangedNotAllowed,
    DefaultAdminAlreadyRemoved,
    Failure,
    AccountSourceNotDefined,
    AccountTypeNotDefined,
    AccountSourceChangedNotAllowed,
    AccountTypeChangedNotAllowed,
    OneAdminRequired,
    /// <summary>
    /// These aliases share the values of the *ChangedNotAllowed members, so both spellings compare
    /// equal and a switch cannot list both.
    /// </summary>
    AccountSourceChangeNotAllowed = AccountSourceChangedNotAllowed,
    AccountTypeChangeNotAllowed = AccountTypeChangedNotAllowed,
}
