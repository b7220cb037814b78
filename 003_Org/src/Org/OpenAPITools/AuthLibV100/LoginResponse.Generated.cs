/*
 * Carries the result of a login: the access token, how the user authenticated, the user's names
 * and role, and when the token lapses, given both as an integer and as an absolute time. Nothing
 * in this class keeps ExpirationIn and ExpirationAt consistent with each other. JSON uses the
 * parameterless constructor and the init setters, while the positional constructor serves code
 * that builds a response directly.
 */
using System = global::System;


namespace AuthService.Controllers {
    using System = global::System;


    /// <summary>
    /// Пример сгенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LoginResponse 
    {
        /// <summary>
        /// This is the constructor used for JSON, so deserialization starts from an empty instance
        /// and fills properties by their JSON names. Any property missing from the input keeps its
        /// default: null for the strings, zero for the integer, and the zero member for enums.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public LoginResponse()
        {
        }
    
        /// <summary>
        /// Parameters come in alphabetical order rather than property order. Swapping expirationAt
        /// and expirationIn fails to compile because their types differ, but swapping firstName and
        /// lastName compiles silently.
        /// </summary>
        public LoginResponse(string accessToken, AuthenticationMode authenticationMode, global::System.DateTimeOffset expirationAt, int expirationIn, string firstName, string lastName, UserRole role)
        {
            this.AccessToken = accessToken;
            this.AuthenticationMode = authenticationMode;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Role = role;
            this.ExpirationIn = expirationIn;
            this.ExpirationAt = expirationAt;
        }
        
        /// <summary>
        /// Gets or initializes the <c>accessToken</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("accessToken")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string AccessToken { get; init; }

        /// <summary>
        /// Has no Required attribute. An absent "authenticationMode" leaves the value 0, which is
        /// Local.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("authenticationMode")]
        public AuthenticationMode AuthenticationMode { get; init; }

        /// <summary>
        /// Gets or initializes the <c>firstName</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("firstName")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string FirstName { get; init; }

        /// <summary>
        /// Gets or initializes the <c>lastName</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("lastName")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string LastName { get; init; }

        /// <summary>
        /// Is not marked Required either, so an absent "role" leaves the enum's zero value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; }

        /// <summary>
        /// Gets or initializes the <c>expirationIn</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("expirationIn")]
        public int ExpirationIn { get; init; }

        /// <summary>
        /// Gets or initializes the <c>expirationAt</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("expirationAt")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public global::System.DateTimeOffset ExpirationAt { get; init; }

    }
#pragma warning restore 1591
}
