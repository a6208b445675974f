/*
 * Holds fixed phone and fax number strings and a label as static read-only properties, so every
 * caller reads the same value from one place.
 */
namespace Rendazo.DalraNex.Services {
    /// <summary>
    /// Zentralisierung von Telefonnummern
    /// </summary>
    public class Telefonnummern {

        public static string TELENUMMER1 {
            get {
                return "+ 49 0000 00 00 01";
            }
        }

        public static string Telefonnummer2 {
            get {
                return "+49 0000 00 00 02";
            }
        }

        public static string Faxnummer {
            get {
                return "+49 0000 00 00 003";
            }
        }

        /// <summary>
        /// Returns only the label text, without any number after it.
        /// </summary>
        public static string TELWITHDOUBLEPOINT {
            get {
                return "Tel.:";
            }
        }
    }
}
