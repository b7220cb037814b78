/*
 * Plain mutable holder that System.Text.Json fills from the JSON names in each attribute; no code
 * runs on the values.
 */
namespace AuthClient
{
    /// <summary>
    /// Profile of the logged-in user, answered by GET auth/v1/users/self.
    /// </summary>
    public class GenericUserProfile
    {
        [System.Text.Json.Serialization.JsonPropertyName("userId")]
        public string UserId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Role and Type bind to enums; whether the JSON may carry names or only numbers depends on
        /// the serializer options in use.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public AuthenticationMode Type { get; set; }
    }
}
