/*
 * Treats None and any UserAuthError ordered below it as success.
 */
namespace UserAuth.Errors;

public static class UserAuthErrorExtension
{
    public static bool IsSuccess(this UserAuthError error) =>
        error <= UserAuthError.None;

    public static bool IsFailure(this UserAuthError error) =>
        !error.IsSuccess();
}
