namespace UserAuth.Authentication;

/// <summary>
/// Why the LDAP authentication failed; the number is sent in the Internal-Error-Code header.
/// </summary>
public enum FailureReason
{
    MissingAuthHeaderFailure = 1,
    InvalidHeaderFailure,
    InvalidCredentialsFailure,
    InvalidArgumentsFailure,
    NoUserProfileFailure,
    AccessDeniedFailure,
    InvalidLogonFailure,
    InvalidUserOrPasswordFailure,
    NoUserProfileFailedDeserializeFailure,
    UserNotAllowedFailure,
    ServerCertificateValidationFailure,
    FailedReachServer,
}
