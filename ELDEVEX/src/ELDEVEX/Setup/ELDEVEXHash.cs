/*
 * Encrypts and decrypts short strings with a passphrase, such as the trial key kept in the
 * settings file. Each Encrypt call draws a fresh random salt and IV and derives a key from the
 * passphrase and salt. It then encrypts in CBC mode and returns Base64 of salt, IV and ciphertext
 * joined together. The same text therefore encrypts differently each time. Decrypt splits that
 * layout back apart and reverses the steps. Both methods return their input unchanged when
 * anything throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ELDEVEX.Setup
{
    public static class ELDEVEXHash
    {
        /// <summary>
        /// One value sets the derived key length (256 / 8 = 32 bytes), the Rijndael block size (256
        /// bits), and the salt and IV lengths (32 bytes each). Changing it breaks reading text
        /// encrypted with the old value.
        /// </summary>
        private const int Keysize = 256;
        private const int DerivationIterations = 1000;

        /// <summary>
        /// Output is Base64 of 32 salt bytes, 32 IV bytes and PKCS7-padded ciphertext. For example,
        /// an empty string pads to one 32-byte block, giving 96 bytes, which is 128 Base64
        /// characters.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase = "CHANGE_ME_PASSPHRASE")
        {
            try
            {
                var saltStringBytes = Generate256BitsOfRandomEntropy();
                var ivStringBytes = Generate256BitsOfRandomEntropy();
                var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                // PBKDF2 with 1000 iterations. The same passphrase and salt always give the same
                // key, which is why the salt is stored in the output.
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
                {
                    var keyBytes = password.GetBytes(Keysize / 8);
                    using (var symmetricKey = new RijndaelManaged())
                    {
                        // The block is 256 bits, not AES's fixed 128, so only a Rijndael
                        // implementation set to the same block size can read this output.
                        symmetricKey.BlockSize = Keysize;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                                {
                                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                    cryptoStream.FlushFinalBlock();
                                    // The salt and IV are prepended in that order, and Decrypt
                                    // relies on that order to find the key inputs before the
                                    // ciphertext.
                                    var cipherTextBytes = saltStringBytes;
                                    cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                    cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Convert.ToBase64String(cipherTextBytes);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure hands back the plain text itself instead of throwing.
                return plainText;
            }
        }

        /// <summary>
        /// Expects the layout Encrypt produces: bytes 0–31 are the salt, 32–63 the IV, and the rest
        /// the ciphertext.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase = "CHANGE_ME_PASSPHRASE")
        {
            try
            {
                // Input that is not valid Base64, including null, throws here and falls through to
                // returning the input unchanged.
                var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
                var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
                var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
                var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
                {
                    var keyBytes = password.GetBytes(Keysize / 8);
                    using (var symmetricKey = new RijndaelManaged())
                    {
                        symmetricKey.BlockSize = Keysize;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                        {
                            using (var memoryStream = new MemoryStream(cipherTextBytes))
                            {
                                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    // PKCS7 output is never shorter than its plaintext, so a
                                    // buffer the size of the ciphertext is large enough. Only the
                                    // bytes actually read are decoded.
                                    var plainTextBytes = new byte[cipherTextBytes.Length];
                                    var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Failure returns the input as is, so callers cannot tell a failed decryption from
                // a value that was never encrypted.
                return cipherText;
            }
        }


        /// <summary>
        /// Fills 32 bytes from the cryptographic random generator, supplying both the per-call salt
        /// and the IV.
        /// </summary>
        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
