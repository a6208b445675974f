/*
 * Checks that a main Buchung's split bookings add up to its Betrag to within 0.01. When they do
 * not, the base class's HandleAusgleichsbuchung either adjusts the existing balancing split found
 * by ExistsAusgleichsbuchung or creates one through CreateNewAusgleichsbuchung. It also copies
 * header fields such as dates, account, type and address from the main booking onto its splits, so
 * that they match.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.BuchungsHelper {
    public class SplitBookingValidator : SplitValidatorBase<Buchung> {
        public SplitBookingValidator(IUnitOfWork unitOfWork) : base(unitOfWork) { }
        public override Buchung ExistsAusgleichsbuchung(Buchung splitablePoco) {
            if (!IsValid(splitablePoco)) {
                return null;
            }
            // If several splits are of kind SplitAusgleich, the last one is used. If there are
            // none, the result is null.
            return splitablePoco.SplittBuchungSet.LastOrDefault(b => b.ArtEnum == Buchungsart.SplitAusgleich);
        }

        /// <summary>
        /// dif is the main Betrag minus the split sum. For example, main 100 with splits 60 and 30
        /// gives dif 10, so the new split carries Betrag 10. The base class sets HauptSplit after
        /// this returns.
        /// </summary>
        public override Buchung CreateNewAusgleichsbuchung(Buchung splitablePoco, decimal dif) {
            if (splitablePoco == null) {
                throw new ValueNullException("splitablePoco");
            }
            var splitBuchung = CreateBuchung();
            splitBuchung.Empfaenger = splitablePoco.Empfaenger;
            splitBuchung.Buchungstyp = splitablePoco.Buchungstyp;
            splitBuchung.Konto = splitablePoco.Konto;
            splitBuchung.Valuta = splitablePoco.Valuta;
            splitBuchung.Buchungsdatum = splitablePoco.Buchungsdatum;
            splitBuchung.Adresse = splitablePoco.Adresse;
            splitBuchung.Verwendungszweck = DalraNexKonstanten.SplitausgleichsbuchungsVwz;
            splitBuchung.KategorieID1 = 0;
            splitBuchung.KategorieID2 = 0;
            splitBuchung.KategorieID3 = 0;
            splitBuchung.KategorieID4 = 0;
            splitBuchung.KategorieID5 = 0;
            splitBuchung.ArtEnum = Buchungsart.SplitAusgleich;
            splitBuchung.Vorgang = splitablePoco.Vorgang;
            splitBuchung.Betrag = dif;
            splitBuchung.Kurs = splitablePoco.Kurs;
            splitBuchung.Legitimiert = splitablePoco.Legitimiert;
            // This is called last, after Betrag and Kurs have been assigned.
            splitBuchung.SetHauswaehrungsBetraege();
            return splitBuchung;
        }
        
        /// <summary>
        /// With a unit of work, the booking is created through it and added to its Buchung
        /// repository. Without one, a plain unattached instance is returned.
        /// </summary>
        internal Buchung CreateBuchung() {
            if (UnitOfWork != null) {
                var buchung = UnitOfWork.CreateObject<Buchung>();
                UnitOfWork.GetRepository<Buchung>().Add(buchung);
                return buchung;
            }
            return new Buchung();
        }
        #region Behandlung Änderungen
       /// <summary>
       /// Overwrites the main booking's home-currency amount with the sum over its splits. For
       /// example, splits of 40.00 and 60.00 give 100.00.
       /// </summary>
       internal void UpdateBetragHauswaehrung(Buchung buchung) {
            var betragHauswaehrung = buchung.SplittBuchungSet.Sum(b => b.BetragHauswaehrung);
            buchung.BetragHauswaehrung = betragHauswaehrung;
        }

        /// <summary>
        /// Returns false whenever an imbalance was found, even though the balancing split has just
        /// been adjusted. The order matters: ExistsAusgleichsbuchung must run after
        /// HandleAusgleichsbuchung to see the new or changed split, and the main total is summed
        /// only after that split's amounts are refreshed.
        /// </summary>
        public override bool CheckSingleSplit(Buchung splitablePoco) {
            if (!IsValid(splitablePoco)) {
                return true;
            }

            if (AreSplitsValid(splitablePoco)) {
                return true;
            }
            HandleAusgleichsbuchung(splitablePoco);
            ExistsAusgleichsbuchung(splitablePoco)?.SetHauswaehrungsBetraege();
            UpdateBetragHauswaehrung(splitablePoco);
            splitablePoco.RaisePropertyChanged("SplitCount"); // SplitCount kann vom TransaktionView nach einem Fehler nicht mehr geholt werden, deshalb wird er bei einem Fehler extra aktualisiert
            return false;
        }

        /// <summary>
        /// Does not stop at the first failure, so every booking gets its balancing adjustment. An
        /// empty sequence returns true.
        /// </summary>
        public bool CheckSplits(IEnumerable<Buchung> splitbuchungen) {
            if (splitbuchungen == null) {
                throw new ValueNullException("splitbuchungen");
            }
            var isValid = true;
            foreach (var splitbuchung in splitbuchungen) {
                if (!CheckSingleSplit(splitbuchung)) {
                    isValid = false;
                }    
            }
            return isValid;
        }
        #endregion
        /// <summary>
        /// AdresseID and Empfaenger are filled only where the split lacks them, while the other
        /// fields are overwritten. A false result means at least one split was found wrong and has
        /// been changed.
        /// </summary>
        public bool CheckSingleSplitKonsistenz(Buchung hauptbuchung) {
            if (!IsValid(hauptbuchung)) {
                return true;
            }

            var falscheSplits =
                hauptbuchung.SplittBuchungSet.Where(
                    sp =>
                        !sp.AdresseID.HasValue && hauptbuchung.AdresseID.HasValue ||
                        string.IsNullOrEmpty(sp.Empfaenger) && !string.IsNullOrEmpty(hauptbuchung.Empfaenger) ||
                        sp.Buchungstyp != hauptbuchung.Buchungstyp || sp.Valuta != hauptbuchung.Valuta ||
                        sp.KontoID != hauptbuchung.KontoID || sp.Legitimiert != hauptbuchung.Legitimiert ||
                        sp.Gelesen != hauptbuchung.Gelesen || sp.Buchungsdatum != hauptbuchung.Buchungsdatum)
                    .ToList();
            foreach (var splitBuchung in falscheSplits) {
                if (!splitBuchung.AdresseID.HasValue) {
                    splitBuchung.AdresseID = hauptbuchung.AdresseID;
                }
                if (string.IsNullOrEmpty(splitBuchung.Empfaenger)) {
                    splitBuchung.Empfaenger = hauptbuchung.Empfaenger;
                }
                splitBuchung.BuchungstypEnum = hauptbuchung.BuchungstypEnum;
                splitBuchung.Valuta = hauptbuchung.Valuta;
                splitBuchung.KontoID = hauptbuchung.KontoID;
                splitBuchung.Legitimiert = hauptbuchung.Legitimiert;
                splitBuchung.Gelesen = hauptbuchung.Gelesen;
                splitBuchung.Buchungsdatum = hauptbuchung.Buchungsdatum;
            }
            return falscheSplits.Count == 0;
        }

        // Aktualisiert die Datumswerte vom Split
        public void UpdateSplitDates(Buchung buchung) {
            if (buchung == null) {
                throw new ValueNullException("buchung");
            }
            // Overwrites the values unconditionally; a booking without splits is left as is.
            foreach (var splitBuchung in buchung.SplittBuchungSet) {
                splitBuchung.Buchungsdatum = buchung.Buchungsdatum;
                splitBuchung.Valuta = buchung.Valuta;
            }
        }

        // Aktualisiert die Adressdaten vom Split
        public void UpdateAdresse(Buchung buchung) {
            if (buchung == null) {
                throw new ValueNullException("buchung");
            }
            // Unlike CheckSingleSplitKonsistenz, this also copies null or empty values from the
            // main booking over the split's own values.
            foreach (var splitBuchung in buchung.SplittBuchungSet) {
                splitBuchung.AdresseID = buchung.AdresseID;
                splitBuchung.Empfaenger = buchung.Empfaenger;
                splitBuchung.EmpfBLZ = buchung.EmpfBLZ;
                splitBuchung.EmpfKontonummer = buchung.EmpfKontonummer;
            }
        }
    }
}
