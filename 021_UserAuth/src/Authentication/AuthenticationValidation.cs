namespace UserAuth.Authentication;

/// <summary>
/// Why the Basic or Bearer authentication failed; the number is sent in the Internal-Error-Code
/// header and starts the failure message.
/// </summary>
public enum AuthenticationValidation
{
    MISSING_AUTHORIZATION_HEADER = 1,
    INVALID_AUTHORIZATION_HEADER_BASIC,
    INVALID_AUTHORIZATION_HEADER_BEARER,
    INVALID_USERPASS_CREDENTIALS,
    INVALID_RFC_CREDENTIALS,
    INVALID_LOGIN,
    USER_NOT_FOUND,
    INVALID_JWT_TOKEN_RECEIVED,
}
