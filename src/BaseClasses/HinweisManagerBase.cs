using System;
using System.Collections.Generic;
using Rendazo.ApplicationModel.Services;
using Rendazo.DalraNex.Services.Hinweise;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.BaseClasses {
    /// <summary>
    /// Default hint manager: nothing is stored or loaded, every query reports no saved answer and
    /// answer id 0.
    /// </summary>
    public class HinweisManagerBase : IHinweisManager {
        public virtual bool WBTest {
            get {
                return DalraNexKonstanten.WBTest;
            }
        }

        /// <summary> Virtuelle Methode liefert den ApplikationsName </summary>
        public virtual string ApplikationsName {
            get {
                return LicenseService.ProduktConfig.ApplikationsName;
            }
        }

        /// <summary> Virtuelle Methode liefert den Produktnamen </summary>
        public virtual string ProduktnameKurz {
            get {
                return LicenseService.ProduktConfig.ProduktNameKurz;
            }
        }

        /// <summary> Virtuelle Methode liefert den Produktnamen </summary>
        public virtual string Produktname {
            get {
                return LicenseService.ProduktConfig.ProduktName;
            }
        }

        /// <summary>Virtuelle Methode um das ExecutingDirectory zu holen</summary>
        public virtual string ExecutingDirectory {
            get {
                return Rendazo.Utils.Classes.Utils.GetExecutingDirectory();
            }
        }

        /// <summary>
        /// Derivat is only set from outside; this class reads no value of its own for it.
        /// </summary>
        public virtual string Derivat {get; set;}
        public virtual void SetDerivat(string derivat) {
            Derivat = derivat;
        }
        /// <summary>
        /// prüft ob bereits ein Hinweis unter diesem Bearbeitungsinhalt gespeichert ist.
        /// </summary>
        /// <param name="hinweisId">Id des Bearbeitungsinhalts bzw. der Id der Frage</param>
        /// <param name="exist">True wenn eine gespeicherte Antwort zum Hinweise vorliegt</param>
        /// <returns>StandardID der zuletzt gespeicherten Antwort</returns>
        public virtual int? TryGetResult(int hinweisId, out bool exist) {
            // No stored answers exist here, so exist is always false and the result null.
            exist = false;
            return null;
        }

        /// <summary> Methode um die Entscheidungen zu speichern, die während der aktuellen Nutzung gefällt werden. </summary>
        /// <param name="hinweisId">Id des Bearbeitungsinhalts/Frage, die gerade angezeigt wird oder die beantwortet wird.</param>
        /// <param name="ergebnis">Standardantwort, die bei anzeigen des Hinweisebs bzw. die beim der Beantwortung der Frage angeklickt wurde.</param>
        /// <param name="istFrage">Kennzeichnet ob ein Bearbeitungsinhalt oder eine Frage aufgerufen wurde.</param>
        public virtual void SaveNewHint(int hinweisId, int ergebnis, bool istFrage) {}

        /// <summary>Methode um während des Programmablaufs, die XmlIds der Hinweise zu ermitteln, die auch noch angezeigt werden können. </summary>
        /// <param name="isQuestion"> gibt an ob es sich um einen Bearbeitungsinhalt bzw. eine Frage handelt.</param>
        /// <returns>die nicht belegt Hinweise.</returns>
        public virtual IEnumerable<int?> GetXmlIds(bool isQuestion) {
            return new List<int?>(); 
        }

        /// <summary>Alle nicht benutzten Standardantwort-Container, müssen mit der Standardantwort belegt werden.</summary>
        /// <param name="id">Standardantwort die benutzt werden soll</param>
        /// <returns>Standardantwort die benutzt werden soll</returns>
        public virtual int GetResult(int? id) {
            return 0;
        }

        /// <summary>Methode speichert die User-Entscheidungen, die während der aktuellen Nutzung gefällt werden, persistent.
        /// Diese Methode wird am Ende des Programms aufgerufen.</summary>
        /// <param name="hints">Alle auf ja gesetzte Hinweise</param>
        /// <param name="questions">Alle auf ja gesetzte Fragen</param>
        public virtual void SaveHints(IEnumerable<int> hints, IEnumerable<int> questions) {}

        /// <summary>
        /// Exceptions go only to the default log; nothing is rethrown.
        /// </summary>
        public virtual void LogException(Exception exception) {
            DefaultLogging.Log(exception);
        }

        /// <summary>
        /// Leaves popup arguments unchanged; derived managers can adjust them.
        /// </summary>
        public virtual void UpdatePopupArgs(PopupArgs popupArgs) {
        }
    }
}
