using System = global::System;


namespace AuthService.Controllers {
    using System = global::System;


    /// <summary>
    /// Пример сгенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UserProfileName 
    {
        /// <summary>
        /// Used for the "names" sub-route, which changes the first and last name only.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public UserProfileName()
        {
        }
    
        /// <summary>
        /// Each name must hold from 2 to 50 characters to pass validation.
        /// </summary>
        public UserProfileName(string firstName, string lastName)
        {
            this.FirstName = firstName;
            this.LastName = lastName;
        }
        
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

    }
#pragma warning restore 1591
}
