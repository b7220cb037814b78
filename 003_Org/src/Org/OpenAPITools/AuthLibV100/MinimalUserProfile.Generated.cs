/*
 * Holds only a username and a role. In the users controller, it is the type FactoryInit returns
 * after the first account is created.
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
    public class MinimalUserProfile 
    {
        /// <summary>
        /// This is the constructor used for JSON, so a missing "username" stays null and a missing
        /// "role" stays the enum's zero value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public MinimalUserProfile()
        {
        }
    
        /// <summary>
        /// Parameters come in alphabetical order, which reverses the order of the assignments
        /// below.
        /// </summary>
        public MinimalUserProfile(UserRole role, string username)
        {
            this.Username = username;
            this.Role = role;
        }
        
        /// <summary>
        /// Gets or initializes the <c>username</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("username")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Username { get; init; }

        /// <summary>
        /// Is not marked Required, so an absent role silently becomes the enum's zero value instead
        /// of failing.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; }

    }
#pragma warning restore 1591
}
