/*
 * Derives a 32-byte PBKDF2-HMAC-SHA256 key from the UTF-8 text and a random 16-byte salt.
 * Verification derives the key again with the iteration count, salt and key length read back from
 * the stored string, so hashes written with other counts or lengths still verify.
 */
using System.Security.Cryptography;
using System.Text;

namespace EncryptionExt
{
    /// <summary>
    /// PBKDF2 with HMAC-SHA256. A hash is stored as "iterations.salt.hash", salt and hash in
    /// base64, so the iteration count can grow without breaking stored hashes.
    /// </summary>
    public class HashProviderPbkfdf2 : IHashProvider
    {
        private const int Iterations = 100_000;
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private static readonly HashAlgorithmName Algorithm = HashAlgorithmName.SHA256;

        public string HashText(string text)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(text), salt, Iterations, Algorithm, HashSize);
            return $"{Iterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(hash)}";
        }

        public bool VerifyAgainstHash(string text, string hash)
        {
            string[] parts = hash?.Split('.') ?? [];
            // Null text, a part count other than three (e.g. "100000.abc") or a non-positive
            // iteration count is a mismatch.
            if (text == null || parts.Length != 3 || !int.TryParse(parts[0], out int iterations) || iterations <= 0)
            {
                return false;
            }

            try
            {
                byte[] salt = Convert.FromBase64String(parts[1]);
                byte[] expected = Convert.FromBase64String(parts[2]);
                // The derived key's length follows the stored hash, so an empty one is refused
                // before deriving.
                if (expected.Length == 0)
                {
                    return false;
                }

                byte[] actual = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(text), salt, iterations, Algorithm, expected.Length);
                // Compares every byte rather than stopping at the first difference.
                return CryptographicOperations.FixedTimeEquals(actual, expected);
            }
            catch (FormatException)
            {
                // A salt or hash that is not valid base64 counts as a mismatch.
                return false;
            }
        }
    }
}
