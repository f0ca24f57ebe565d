/*
 * Holds the static cipher values that CryptedBinSerializer uses to encrypt and decrypt its files.
 */
namespace GalnoNia.Backend.Utils
{
    internal class Cryptography
    {
        /// <summary>
        /// Eight bytes, matching the TripleDES block size that the IV must equal.
        /// </summary>
        internal static readonly byte[] InitVector =
        {
            0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF
        };

        internal static readonly string Key = "YOUR_ENCRYPTION_KEY";
        internal static readonly string IpKey = "YOUR_IPDATA_API_KEY";
        internal static readonly string SecretKey = "YOUR_SECRET_KEY";
    }
}
