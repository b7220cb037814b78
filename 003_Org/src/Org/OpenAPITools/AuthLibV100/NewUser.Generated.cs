/*
 * Request body for creating a local account, shared by FactoryInit and CreateLocalUser. Each of
 * the four strings uses Required without AllowEmptyStrings plus StringLength(50, MinimumLength =
 * 2). Model validation therefore flags null, empty or whitespace-only values and any length
 * outside 2 to 50: "a" fails, "ab" passes, and 51 characters fail. The role has no such check.
 */
using System = global::System;


namespace AuthService.Controllers {
    using System = global::System;


    /// <summary>
    /// Пример сегенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NewUser 
    {
        /// <summary>
        /// This is the constructor used for JSON. Validation runs after binding, so an absent
        /// string stays null here and is reported by Required rather than by the deserializer.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public NewUser()
        {
        }
    
        /// <summary>
        /// Parameters come in alphabetical order. Four of them are strings, so a positional call
        /// can swap username and password without a compile error.
        /// </summary>
        public NewUser(string firstName, string lastName, string password, UserRole role, string username)
        {
            this.Username = username;
            this.Password = password;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Role = role;
        }
        
        /// <summary>
        /// Gets or initializes the <c>username</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("username")]
        [global::System.ComponentModel.DataAnnotations.Required()]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string Username { get; init; }

        /// <summary>
        /// Gets or initializes the <c>password</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("password")]
        [global::System.ComponentModel.DataAnnotations.Required()]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string Password { get; init; }

        /// <summary>
        /// Gets or initializes the <c>firstName</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("firstName")]
        [global::System.ComponentModel.DataAnnotations.Required()]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string FirstName { get; init; }

        /// <summary>
        /// Gets or initializes the <c>lastName</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("lastName")]
        [global::System.ComponentModel.DataAnnotations.Required()]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string LastName { get; init; }

        /// <summary>
        /// Is not marked Required, so a body without "role" binds to the enum's zero value and
        /// passes validation.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; }

    }
#pragma warning restore 1591
}
