namespace EncryptionExt
{
    /// <summary>
    /// One-way salted hashing of secrets such as passwords.
    /// </summary>
    public interface IHashProvider
    {
        /// <summary>
        /// Hashes text with a fresh salt; the result holds all that VerifyAgainstHash needs.
        /// </summary>
        string HashText(string text);

        /// <summary>
        /// True if text hashes to the given result of HashText.
        /// </summary>
        bool VerifyAgainstHash(string text, string hash);
    }
}
