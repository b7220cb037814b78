/*
 * Request body for AddLdapAccount. It names an LDAP account, gives its kind and the role to grant,
 * and carries an ldapToken string. Only the two strings carry Required, and both allow empty
 * values.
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
    public class NewLdapAccountProfile 
    {
        /// <summary>
        /// This is the constructor used for JSON, so missing strings stay null and missing enums
        /// stay at their zero member.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public NewLdapAccountProfile()
        {
        }
    
        /// <summary>
        /// Parameters come in alphabetical order. accountId and ldapToken are both strings, so a
        /// positional call that swaps them still compiles.
        /// </summary>
        public NewLdapAccountProfile(string accountId, LdapAccountType accountType, string ldapToken, UserRole role)
        {
            this.AccountId = accountId;
            this.Role = role;
            this.AccountType = accountType;
            this.LdapToken = ldapToken;
        }
        
        /// <summary>
        /// Gets or initializes the <c>accountId</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("accountId")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string AccountId { get; init; }

        /// <summary>
        /// Is not marked Required, so an absent role becomes the enum's zero value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; }

        /// <summary>
        /// Is likewise not marked Required, so an absent accountType becomes LdapAccountType's zero
        /// value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("accountType")]
        public LdapAccountType AccountType { get; init; }

        /// <summary>
        /// Gets or initializes the <c>ldapToken</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("ldapToken")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string LdapToken { get; init; }

    }
#pragma warning restore 1591
}
