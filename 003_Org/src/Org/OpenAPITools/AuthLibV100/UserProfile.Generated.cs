/*
 * Describes a local user by username, first and last name and role, and defines value equality
 * over those four fields, so instances holding the same data compare and hash alike. The
 * properties are init-only, so an instance's hash stays fixed once it is built, which keeps it
 * usable in sets and as a dictionary key. The users controller returns it from CreateLocalUser,
 * GetLocalUserList and GetLocalUserProfile.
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
    [SignalR.Attributes.SignalRPublicName("auth.user.local")]
    public class UserProfile : global::System.IEquatable<UserProfile>
    {
        /// <summary>
        /// This is the constructor used for JSON. Absent strings stay null, and Equals and
        /// GetHashCode both treat null as an ordinary value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public UserProfile()
        {
        }
    
        /// <summary>
        /// Parameters come in alphabetical order. firstName, lastName and username are all strings,
        /// so positional swaps among them compile.
        /// </summary>
        public UserProfile(string firstName, string lastName, UserRole role, string username)
        {
            this.Username = username;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Role = role;
        }
        
        /// <summary>
        /// Gets or initializes the <c>username</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("username")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Username { get; init; }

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
        /// Is not marked Required, so an absent role becomes the enum's zero value, and that value
        /// takes part in equality.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; }

        /// <inheritdoc />
        public override bool Equals(object other) { return Equals(other as UserProfile); }

        /// <summary>
        /// Эта метод проверяет, является ли экземпляр данного класса UserProfile таким же, как и текущий.
        /// </summary>
        /// <param name="other">Экземпляр UserProfile который нужно сравнить</param>
        /// <returns>true, если класс равен текущему объекту.</returns>
        public bool Equals(UserProfile other)
        {
            // No == operator is declared here, so this is a reference null check. It also catches
            // the failed "as" cast in Equals(object), which makes a comparison with a
            // non-UserProfile return false.
            if (other == null)
                return false;


            // Same instance short-circuits to true without comparing fields.
            if (global::System.Object.ReferenceEquals(other, this))
                return true;

            // Each string matches when both are null or hold the same characters, because string
            // == compares contents ordinally. The test is case-sensitive: "Alice" and "alice"
            // differ, so two profiles differing only in name case are unequal and usually hash
            // differently.
            return 
                (
                    this.Username == other.Username ||
                    (this.Username != null &&
                        this.Username.Equals(other.Username))
                ) &&
                    (
                        this.FirstName == other.FirstName ||
                        (this.FirstName != null &&
                            this.FirstName.Equals(other.FirstName))
                    ) &&
                    (
                        this.LastName == other.LastName ||
                        (this.LastName != null &&
                            this.LastName.Equals(other.LastName))
                    ) &&
                    (
                        this.Role == other.Role ||
                        this.Role.Equals(other.Role)
                    );
        }
    
        /// <inheritdoc />
        public override int GetHashCode() 
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode

            return (
                    Username,
                    FirstName,
                    LastName,
                    Role
                ).GetHashCode();
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Writes name = value pairs with no separator between them. For example, Username
            // "jd", FirstName "Jo" and LastName "Do" print as "Username = jdFirstName = JoLastName
            // = DoRole = " followed by the role's member name.
            return
                $"{nameof(Username)} = {Username}{nameof(FirstName)} = {FirstName}{nameof(LastName)} = {LastName}{nameof(Role)} = {Role}";
        }
    }
#pragma warning restore 1591
}
