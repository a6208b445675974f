using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Diese Klasse ist dafür da um Sonderzeichen von einem Verwendungszweck zu entfernen/ersetzen.
    /// </summary>
    public class SpecialCharacterRemover
    {
        //Beschreibung:
        //Es gibt eine eigens erstellte Liste mit Sonderzeichen, bei denen der Eintrag mit welchem Umlaut (bzw. Sonderzeichen) es ersetzt werden soll.

        //Wenn es klein geschrieben wird, dann kommt der Eintrag in das erste Feld (z.B. Wort mit kleinem Anfangsbuchstaben)
        //Wenn es groß geschrieben wird, dann kommt die alte Schreibweise ins zweite Feld.

        //Das erste Feld ist auch der Wert, wo der Buchstabe ersetzt wird.
        //Das zweite Feld ist eine Liste mit Sonderzeichen.

        //Zusätzlich gibt es bei manchen Sonderzeichen/Sprachen die Möglichkeit den umgewandelten Wert zu erhalten in Abhängigkeit des Folgewortes.
        //Dies ist relevant für Sonderzeichen ß, ü, ö und ä.
        //Hierfür wird überprüft, ob das letzte Zeichen des Wortes ein Großbuchstabe ist oder nicht. 
        //Je nach dem wird e bzw. E wird dann hinten angehängt.

        //Beispiel:
        //Zeichen wird in Großbuchstabe geschrieben, wird dann ersetzt logischerweise in Großbuchstabe
        //A , ÀÁÂÃÅ  -> wird "A" nach "Àaaaaa"
        //Zweifel , àáâãå -> wird "A" nach "Zweifel".

        //Oder man hat den letzten Buchstaben Großbuchstabe. Dann wird es zu einem Zeichen das logischerweise auch groß ist:
        //Ä , ÄÆ  -> wird "Ae" nach "ÄÆaaaaaaa"
        //Önnen , ö -> wird "Oe" nach "könnenn"
        //Önnen, öE -> wird "OE" nach "könnenn"
        
        // *** Relevant für LetsTrade ***
        // TPP darf zusätzlich enthalten: /?:().,\'+ sowie Leer- und Zeilenschaltungszeichen 
        // SEPA darf zusätzlich enthalten: !&#<>=:;@$^`~{|}\*[]% sowie Leer- und Zeilenschaltungszeichen       

        //Es gibt in der Klasse auch Funktionen um zu prüfen ob die Strings Sonderzeichen enthalten.
        //Da muss der Nutzer des Outputs entscheiden, ob dann solange ersetzt wird bis es keine Sonderzeichen mehr enthalten oder dass der Nutzer ausgibt der Satz enthält Sonderzeichen und somit abbricht.


        private readonly Dictionary<string, string> _sonderzeichenDictionary;
        private readonly String _suchpattern;

        /// <summary>
        /// Dieser Konstruktor erstellt die Liste der Sonderzeichen.
        /// </summary>
        public SpecialCharacterRemover()
        {
            // Dictionary enumeration order follows insertion order here because no entry is ever
            // removed, so the replacements below run in the order listed. The accented single
            // letters come before the umlaut rows, and the "Ä", "Ü", "Ö" rows map each capital
            // umlaut to itself, so those capitals survive this pass for ReplaceUpperChar.
            _sonderzeichenDictionary = new Dictionary<string, string> {
                { "A", "ÀÁÂÃÅ"},
                { "a", "àáâãå" },
                { "E", "ÈÉÊË" },
                { "e", "èéêë" },
                { "I", "ÌÍÎÏ" },
                { "i", "ìíîï" },
                { "O", "ÒÓÔÕØ" },
                { "o", "òóôõø" },
                { "U", "ÙÚÛ"},
                { "u", "ùúû"},
                { "ss", "ß" },
                { "ue", "ü" },
                { "ae", "äæ" },
                { "oe", "öœ" },
                { "Ä", "ÄÆ" },
                { "Ü", "Ü" },
                { "Ö", "ÖŒ" },
                { " ", "\r\n" }
            };
            // The pattern is one character class built from every value string, so it matches any
            // single character listed in the dictionary, including carriage return and line feed.
            // Keys are not part of it.
            _suchpattern = String.Empty;
            foreach (var kvp in _sonderzeichenDictionary)
            {
                _suchpattern += kvp.Value;
            }
            _suchpattern = "[" + _suchpattern + "]";
        }

        /// <summary>
        /// Diese Funktion nimmt den Text, sowie den im SEPA zugelässigen Zeichensatz und 
        /// ersetzt so viele Sonderzeichen wie möglich 
        /// und entfernt dann den Rest der nicht im SEPA zugelässigen Zeichensatz liegt.
        /// </summary>
        /// <param name="text">Der Text muss die Sonderzeichen beinhalten.</param>
        /// <param name="maxLength">Die Maximale Länge des Textes</param>
        /// <param name="transactionTypeIsSepa"> </param>
        /// <returns>Dem Text ohne Sonderzeichen</returns>
        public string ErsetzeSonderzeichen(string text, int maxLength, bool transactionTypeIsSepa)
        {
            // Thin public wrapper, so callers get the same null and empty handling as
            // SonderzeichenWandeln.
            return SonderzeichenWandeln(text, maxLength, transactionTypeIsSepa);
        }

        /// <summary>
        /// Diese Funktion nimmt den Text und entfernt alle nicht alphanumerischen Zeichen.
        /// </summary>
        /// <param name="text">Der Text muss die Sonderzeichen beinhalten.</param>
        /// <returns></returns>
        public string EntferneSonderzeichen(string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // Every match of the shared pattern is deleted rather than replaced, so the result can
            // be shorter than the input or empty.
            return Regex.Replace(text, DalraNexKonstanten.BuchstabenUndZahlen, String.Empty);
        }

        /// <summary>
        /// Die Funktion tauscht soviele Sonderzeichen aus wie möglich 
        /// und entfernt dann den restlichen Zeichensatz der über den SEPA gegebenen Zeichensatz hinaus geht.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxLength"></param>
        /// <param name="transactionTypeIsSepa"> </param>
        /// <returns></returns>
        private string SonderzeichenWandeln(string text, int maxLength, bool transactionTypeIsSepa)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // Each value character is replaced by its key, e.g. "ü" becomes "ue" and "ß" becomes
            // "ss". Each "\r" and each "\n" becomes its own space, so a CRLF pair turns into two
            // spaces.
            foreach (var kvp in _sonderzeichenDictionary)
            {
                text = UmlauteWandeln(text, kvp.Value, kvp.Key);
            }

            // This runs after the dictionary pass and before the character filter. The capital
            // umlauts are still present at this point, and the filter below could drop them if
            // they were still there when it ran.
            text = ReplaceUpperChar(text, "Ä", "A");
            text = ReplaceUpperChar(text, "Ü", "U");
            text = ReplaceUpperChar(text, "Ö", "O");   
            
            
            // SEPA and non-SEPA transfers use different allowed-character patterns. Whatever
            // either pattern matches is removed, not replaced.
            if (transactionTypeIsSepa)
            {
                text = Regex.Replace(text, DalraNexKonstanten.SepaCharacterForTransactions, String.Empty);                
            }
            else
            {
                text = Regex.Replace(text, DalraNexKonstanten.BankingCharacterForTransactions, String.Empty);
            }

            // The cut happens last, so it counts characters after expansion. Five umlauts in a
            // 140-character limit add five characters, and the tail is dropped. A negative
            // maxLength makes Remove throw once the text is not empty.
            if (text.Length > maxLength)
            {
                text = text.Remove(maxLength);
            }

            return text;
        }  
      
        /// <summary>
        /// Diese Funktion ersetzt die umlaute bei Großbuchstaben, die am Ende des Wortes vorkommen. 
        /// Dabei wir die Funktion UmlauteWandeln aufgerufen, die am Ende des Wortes "E" anfügt.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="umlaut"></param>
        /// <param name="ersatz"></param>
        /// <returns></returns>
        public string ReplaceUpperChar(string text, string umlaut, string ersatz) 
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // Only the first occurrence decides the case. Every occurrence is then replaced the
            // same way, e.g. "ÖL" gives "OEL", but "Ölöl" also turns a later capital Ö into "Oe".
            if (text.Contains(umlaut))
            {
                int position = text.IndexOf(umlaut, StringComparison.Ordinal);
                // If the umlaut is the last character, the case falls back to whether the text has
                // any lowercase letter at all. "MÜ" gives "MUE" and "Mü" gives "Mue".
                bool isCharBehindLower = (text.Length > position + 1) ? 
                    Char.IsLower((text[position+1])) : 
                    text.Any(Char.IsLower); // Wenn letzter Buchstabe
                // Wenn der letzte Buchstabe klein ist
                string ersetzenMit = isCharBehindLower 
                    ? ersatz + "e"
                    : ersatz + "E";

                text = UmlauteWandeln(text, umlaut, ersetzenMit);
            }

            return text;
        }

        /// <summary>
        /// Diese Funktion wandelt den Umlaut in einen passenden Buchstaben um.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="umlaut"></param>
        /// <param name="ersatz"></param>
        /// <returns></returns>
        private string UmlauteWandeln(string text, string umlaut, string ersatz)
        {
            // Each character of the umlaut string is replaced on its own by the whole substitute,
            // so a row like "äæ" maps both characters to "ae".
            foreach (char umlaute in umlaut)
            {

                if (text.Contains(umlaute))
                {
                    text = text.Replace(umlaute.ToString(), ersatz);
                }
            }

            return text;
        }

        /// <summary>
        /// Diese Funktion überprüft eine Liste von Zeichenketten ob Sonderzeichen vorhanden sind.
        /// Wenn ein Leerer String vorliegt, dann wird es übersprungen.
        /// Es wird nur die Prüfung auf TPP Sonderzeichen durchgeführt da es eine Untermenge von SEPA ist.
        /// </summary>
        /// <param name="stringsToCheck">Liste aus Zeichenketten</param>
        /// <returns>false bei leeren Zeichenketten.</returns>
        public bool ContainsSonderzeichen(IEnumerable<string> stringsToCheck)
        {
            foreach (var stringToCheck in stringsToCheck)
            {
                // Null and empty entries are skipped instead of checked. A null list itself throws
                // when it is enumerated.
                if (!String.IsNullOrEmpty(stringToCheck) &&
                    ContainsSonderzeichen(stringToCheck))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Diese Funktion überprüft die Zeichenkette auf Sonderzeichen.
        /// Es wird nur die Prüfung auf TPP Sonderzeichen durchgeführt da es eine Untermenge von SEPA ist.
        /// </summary>
        /// <param name="stringToCheck">Die zu überprüfende Zeichenkette.</param>
        /// <returns></returns>
        public bool ContainsSonderzeichen(string stringToCheck)
        {
            if (String.IsNullOrEmpty(stringToCheck))
                return false;

            // Only the SEPA pattern is tested. The punctuation it lets through is the TPP set listed
            // at the top of the class, the stricter set per the summary; the non-SEPA conversion
            // uses another set. A match means at least one character would be stripped.
            if (Regex.IsMatch(stringToCheck, DalraNexKonstanten.SepaCharacterForTransactions))
                return true;

            // This second check catches characters that the replacer would rewrite even though the
            // SEPA pattern lets them through, such as line breaks.
            if (Regex.IsMatch(stringToCheck, _suchpattern))
                return true; //Es liegen Sonderzeichen vor

            return false; //Es liegen keine Sonderzeichen vor
        }
    }
}
