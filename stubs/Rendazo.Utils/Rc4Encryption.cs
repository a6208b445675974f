// Stand-in for the maker's general library Rendazo.Utils (encryption part), which cannot be had: an RC4 stream
// cipher over the UTF-8 bytes of text and key; the cipher text is written as hexadecimal digits.
using System;
using System.Text;

namespace Rendazo.Utils.Classes.Encryption
{
    public class Rc4Encryption
    {
        /// <summary>Encrypts the text with the key and gives the cipher bytes as hexadecimal digits.</summary>
        public string Encrypt(string data, string key)
        {
            var bytes = Crypt(Encoding.UTF8.GetBytes(data), key);
            var result = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                result.Append(b.ToString("X2"));
            }
            return result.ToString();
        }

        /// <summary>Decrypts hexadecimal cipher text written by <see cref="Encrypt"/>; throws on malformed input.</summary>
        public string Decrypt(string data, string key)
        {
            if (data.Length % 2 != 0)
            {
                throw new FormatException("Die Länge des verschlüsselten Textes ist ungerade.");
            }
            var bytes = new byte[data.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
            }
            return Encoding.UTF8.GetString(Crypt(bytes, key));
        }

        private static byte[] Crypt(byte[] input, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            if (keyBytes.Length == 0)
            {
                throw new ArgumentException("Der Schlüssel darf nicht leer sein.", nameof(key));
            }

            // Key scheduling
            var s = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
            }
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + keyBytes[i % keyBytes.Length]) & 0xFF;
                Swap(s, i, j);
            }

            // Key stream, combined with the input
            var output = new byte[input.Length];
            for (int n = 0, i = 0, j = 0; n < input.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                Swap(s, i, j);
                output[n] = (byte)(input[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return output;
        }

        private static void Swap(byte[] s, int i, int j)
        {
            var t = s[i];
            s[i] = s[j];
            s[j] = t;
        }
    }
}
