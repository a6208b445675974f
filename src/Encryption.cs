using System;
using System.Globalization;
using Rendazo.DalraNex.Services.Base.Consts;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.Encryption;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Wraps Rc4Encryption for strings, and pads PINs to a fixed length before encrypting them.
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// Used by the static methods whenever the passed key is null or empty.
        /// </summary>
        private const string KeyDb = "DEFAULT_KEY_PLACEHOLDER";
        private readonly string _defaultKey;
        /// <summary>
        /// Total length of a padded PIN: filler, then the PIN, then its length as two digits.
        /// </summary>
        private const int Length = 26;

        public Encryption()
        {
            _defaultKey = CommonConsts.PrivatePassword;
        }

        /// <summary>
        /// Wird vor dem Verschlüsseln mit Zufallszeichen aufgefüllt.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string EncryptPin(string data)
        {
            return this.EncryptData(this.MakePinString(data));
        }

        /// <summary>
        /// füllt den Wert mit GUID-Zeichen auf und hängt seine Länge zweistellig an
        /// </summary>
        /// <param name="data">Auszufüllender Wert</param>
        /// <returns></returns>
        private string MakePinString(string data)
        {
            // The "N" format gives 32 hex characters without dashes, of which the first 26 are
            // kept as filler.
            string result = Guid.NewGuid().ToString("N").Substring(0, Length);
            if (string.IsNullOrEmpty(data))
            {
                // A null or empty PIN becomes 24 filler characters plus "00", which DecryptPin
                // turns back into an empty string.
                return result.Substring(0, 24) + "00";
            }
            int count = data.Length;
            // For PINs longer than 24 characters the filler is doubled until the PIN fits, so the
            // result is longer than 26 characters.
            while (count > result.Length - 2)
            {
                result += result;
            }
            // For example, "1234" becomes 20 filler characters + "1234" + "04", which is 26
            // characters.
            return result.Substring(0, result.Length - count - 2) + data + count.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Entfernt nach dem Entschlüsseln die Auffüllung vom Wert
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string DecryptPin(string data)
        {
            string decrypted = this.DecryptData(data);

            if (!string.IsNullOrEmpty(decrypted))
            {
                var length = decrypted.Length;
                // Only results of at least 26 characters are treated as padded, and shorter ones
                // are returned unchanged.
                if (length >= Length)
                {
                    int pinLength;
                    // The last two characters give the PIN length, and the PIN sits directly
                    // before them. If they are not a number, the decrypted text is returned as it
                    // is.
                    if (Int32.TryParse(decrypted.Substring(length - 2, 2), out pinLength))
                    {
                        return decrypted.Substring(length - 2 - pinLength, pinLength);
                    }
                }
            }

            return decrypted;
        }

        /// <summary>
        /// Ver-/Entschlüsselung mit RC4
        /// </summary>
        /// <param name="data">Daten</param>
        /// <param name="key">Schlüssel, wenn keine Angabe wird der Default-Key aus Konstruktor benutzt</param>
        /// <returns></returns>
        public string EncryptData(string data, string key = null)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            // A null key falls back to the constructor key, while an empty key is passed on and
            // replaced by KeyDb in EncryptByRc4.
            return EncryptByRc4(data, key ?? this._defaultKey);
        }

        /// <summary>
        /// Ver-/Entschlüsselung mit RC4
        /// </summary>
        /// <param name="data">Daten</param>
        /// <param name="key">Schlüssel, wenn keine Angabe wird der Default-Key aus Konstruktor benutzt</param>
        /// <returns></returns>
        public string DecryptData(string data, string key = null)
        {
            // Unlike EncryptData, null or empty input is returned as given, so null stays null.
            return string.IsNullOrEmpty(data) ? data : DecryptByRc4(data, key ?? this._defaultKey);
        }

        #region Encryption RC4

        /// <summary>
        /// Verschluesselt den übergebenen String mit dem überggebenen Schlüssel durch RC4
        /// </summary>
        /// <param name="dataToEncrypt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string EncryptByRc4(string dataToEncrypt, string key)
        {
            // Any failure returns an empty string, which callers cannot tell apart from empty
            // input.
            try
            {
                if (string.IsNullOrEmpty(key))
                {
                    key = KeyDb;
                }

                var rc4 = new Rc4Encryption();

                return rc4.Encrypt(dataToEncrypt, key);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Enschlüsslet den übergebenen tring durch den übergebenen schlüssel RC4
        /// </summary>
        /// <param name="dataToDecrypt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DecryptByRc4(string dataToDecrypt, string key)
        {
            // Any failure returns an empty string, which callers cannot tell apart from empty
            // input.
            try
            {
                if (string.IsNullOrEmpty(key))
                {
                    key = KeyDb;
                }

                var rc4 = new Rc4Encryption();

                return rc4.Decrypt(dataToDecrypt, key);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
