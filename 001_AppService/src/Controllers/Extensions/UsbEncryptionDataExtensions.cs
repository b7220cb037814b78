/*
 * Converts the internal USB encryption record to and from the two PrivateService DTO shapes, one
 * under Controllers and one under Clients, which carry the same four fields. Each conversion is a
 * field-by-field copy with numeric casts. Unsigned internal values become signed DTO values and
 * back, and the KeyGen byte array becomes an int list and back.
 */
using System.Linq;

namespace AppService.Controllers.Extensions
{
    public static class UsbEncryptionDataExtensions
    {
        /// <summary>
        /// In the default unchecked context, a PskId or InitializationVector above long.MaxValue
        /// comes out negative. The reverse cast in ToInternal restores the same bits, so the round
        /// trip keeps the value.
        /// </summary>
        public static PrivateService.Controllers.UsbEncryptionData ToServerDTO(this USB.UsbEncryptionData encryptionData)
        {
            return new PrivateService.Controllers.UsbEncryptionData()
            {
                KeyId = (long)encryptionData.PskId,
                KeyGen = encryptionData.KeyGen.Select(i => (int)i).ToList(),
                InitializationVector = (long)encryptionData.InitializationVector,
                KeyVersion = (int)encryptionData.KeyVersion
            };
        }

        public static PrivateService.Clients.UsbEncryptionData ToClientDTO(this USB.UsbEncryptionData encryptionData)
        {
            return new PrivateService.Clients.UsbEncryptionData()
            {
                KeyId = (long)encryptionData.PskId,
                KeyGen = encryptionData.KeyGen.Select(i => (int)i).ToList(),
                InitializationVector = (long)encryptionData.InitializationVector,
                KeyVersion = (int)encryptionData.KeyVersion
            };
        }

        /// <summary>
        /// Each KeyGen int is truncated to its low byte, so 300 becomes 44. A null KeyGen list
        /// makes Select throw.
        /// </summary>
        public static USB.UsbEncryptionData ToInternal(this PrivateService.Controllers.UsbEncryptionData encryptionData)
        {
            return new USB.UsbEncryptionData()
            {
                PskId = (ulong)encryptionData.KeyId,
                KeyGen = encryptionData.KeyGen.Select(i => (byte)i).ToArray(),
                InitializationVector = (ulong)encryptionData.InitializationVector,
                KeyVersion = (uint)encryptionData.KeyVersion
            };
        }

        public static USB.UsbEncryptionData ToInternal(this PrivateService.Clients.UsbEncryptionData encryptionData)
        {
            return new USB.UsbEncryptionData()
            {
                PskId = (ulong)encryptionData.KeyId,
                KeyGen = encryptionData.KeyGen.Select(i => (byte)i).ToArray(),
                InitializationVector = (ulong)encryptionData.InitializationVector,
                KeyVersion = (uint)encryptionData.KeyVersion
            };
        }
    }
}
