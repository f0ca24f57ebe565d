/*
 * Persists one object of type T to a file as UTF-8 XML encrypted with TripleDES, and reads it
 * back. Both directions derive the cipher key the same way: the MD5 hash of Cryptography.Key, with
 * Cryptography.InitVector as the IV. A file must therefore be read with the same key and IV it was
 * written with. Deserialize never throws: a missing file, an undecryptable file or unparsable XML
 * all yield a fresh new T().
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace GalnoNia.Backend.Utils
{
    public class CryptedBinSerializer<T> where T : class, new()
    {
        /// <summary>
        /// Десериализация зашифрованного объекта
        /// </summary>
        /// <param name="path">Путь до объекта</param>
        public T Deserialize(string path)
        {
            // With no file yet, a default-constructed T is returned, so first-run callers get an
            // empty object instead of an error.
            if (!File.Exists(path))
            {
                return new T();
            }

            try
            {
                var formatter = new XmlSerializer(typeof(T));

                using (FileStream fs = File.OpenRead(path))
                {
                    using (var tdes = TripleDES.Create())
                    using (var md5 = MD5.Create())
                    {
                        // MD5 gives a 16-byte hash, which TripleDES accepts as a two-key key; a
                        // wrong key or a damaged file usually fails on the final padding block
                        // with a CryptographicException.
                        using (CryptoStream cs = new CryptoStream(fs, tdes.CreateDecryptor(
                            md5.ComputeHash(Encoding.UTF8.GetBytes(Cryptography.Key)),
                            Cryptography.InitVector), CryptoStreamMode.Read))
                        using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                        {
                            var state = (T)formatter.Deserialize(sr);                         

                            cs.Close();
                            fs.Close();

                            return state;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Decryption, padding and XML errors all end here, so callers cannot tell a
                // corrupt file from an empty state.
                return new T();
            }
        }

        /// <summary>
        /// Сериализация зашифрованного объекта
        /// </summary>
        /// <param name="path">Путь до объекта</param>
        /// <param name="value">Остальной содержимое</param>
        public void Serialize(string path, T value)
        {
            var formatter = new XmlSerializer(typeof(T));

            // File.Create truncates any existing file, so the old contents are gone once this line
            // runs, even if serialization later fails.
            using (FileStream fs = File.Create(path))
            {
                using (var tdes = TripleDES.Create())
                using (var md5 = MD5.Create())
                {
                    using (CryptoStream cs = new CryptoStream(fs, tdes.CreateEncryptor(
                        md5.ComputeHash(Encoding.UTF8.GetBytes(Cryptography.Key)),
                        Cryptography.InitVector), CryptoStreamMode.Write))
                    using (var sw = new StreamWriter(cs, Encoding.UTF8))
                    {
                        // If serialization throws, the exception is swallowed and the method
                        // returns normally after the streams are closed.
                        try
                        {
                            formatter.Serialize(sw, value);
                        }
                        catch (System.Exception)
                        {
                        }

                        // Closing the CryptoStream flushes the last block with padding into the
                        // file.
                        cs.Close();
                        fs.Close();
                    }
                }
            }
        }
    }
}
