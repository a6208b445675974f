using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.BuchungsHelper {
    /// <summary>Basisklasse für Split- bzw. Aufteilungsbuchungsprüfung.</summary>
    public abstract class SplitValidatorBase<T> where T : PocoBase, ISplitablePoco {
        #region Interface

        /// <summary>Gibt es eine Ausgleichsbuchung? Wenn der Differenzbetrag gleich null ist, dann
        /// gibt es keine Ausgleichsbuchung.</summary>
        /// <param name="splitablePoco">Buchung für das Haupsplit.</param>
        /// <returns>Die vorhandene Ausgleichsbuchung oder null.</returns>
        public abstract T ExistsAusgleichsbuchung(T splitablePoco);

        /// <summary>Erstellt eine Ausgleichsbuchung.</summary>
        /// <param name="splitablePoco">Split, indem die Differenzbuchung gespeichert wird.</param>
        /// <param name="dif">Fehlbetrag, der von Haupt- und Splitbuchungen noch abgedeckt werden muss.</param>
        /// <returns>Die Ausgleichsbuchung.</returns>
        public abstract T CreateNewAusgleichsbuchung(T splitablePoco, decimal dif);
        #endregion

        #region Eigenschaften
        public IUnitOfWork UnitOfWork { get; set; }

       #endregion

        #region Konstruktoren
        protected SplitValidatorBase(IUnitOfWork unitOfWork) {
            UnitOfWork = unitOfWork;
        }
        #endregion

        #region Behandlung Änderungen
        public void HandleSplitBetragChanged(T splitToCheck) {
            if (splitToCheck == null) {
                throw new ValueNullException("splitToCheck");
            }
            // A split is checked through its main booking, so the whole set is summed; a booking
            // without HauptSplit is taken as the main booking itself.
            var checkTarget = (T) (splitToCheck.HauptSplit ?? splitToCheck);
            if (checkTarget == null) {
                return;
            }
            CheckSingleSplit(checkTarget);
        }


        /// <summary>
        /// Returns true when there is nothing to check or the splits balance; false after a
        /// balancing entry was created or adjusted.
        /// </summary>
        public virtual bool CheckSingleSplit(T splitablePoco) {
            if (!IsValid(splitablePoco)) {
                return true;
            }

            if (AreSplitsValid(splitablePoco)) {
                return true;
            }
            // Reached only when the splits exist and differ by at least one cent from the main
            // amount.
            HandleAusgleichsbuchung(splitablePoco);
            return false;
        }

        #region Validatoren
        public bool IsValid(T splitablePoco) {
            return splitablePoco != null && splitablePoco.SplitSet.Any();
        }

        /// <summary>Finden von Abweichung zwischen Split- und Hauptbuchung.</summary>
        /// <param name="splitablePoco"> buchung, nach ist gesucht werden soll.</param>
        /// <returns> <c>true</c> falls, die Buchung keine Splitbuchungen oder die Summe der Splitbuchungen gleich dem Betrag der Hauptbuchung ist, sonst false.</returns>
        internal bool AreSplitsValid(T splitablePoco) {
            if (!IsValid(splitablePoco)) {
                return true;
            }
            
            // Differences under one cent count as balanced, e.g. 100.00 against splits of 60.00
            // and 39.995 passes; 39.99 leaves 0.01 and does not.
            return Math.Abs(GetDifference(splitablePoco)) < 0.01m;
        }
        #endregion Validatoren

        #region diverse Methoden
        internal decimal GetDifference(T splitablePoco) {
            // Missing amounts count as zero, e.g. main 100, splits 60 and null give a difference
            // of 40.
            return splitablePoco == null 
                ? 0
                : splitablePoco.Betrag.GetValueOrDefault() - GetSplitSum(splitablePoco);
        }

        /// <summary>Berechnet die Summe der Beträge aller Splits.</summary>
        /// <param name="splitablePoco">Haupt- oder Splitbuchung.</param>
        /// <returns>Gesamtsumme der Beträge.</returns>
        internal decimal GetSplitSum(T splitablePoco) {
            return IsValid(splitablePoco) 
                ? splitablePoco.SplitSet.Sum(b => b.Betrag.GetValueOrDefault())
                : 0;
        }
        #endregion diverse Methoden
       
        #region Behandlung der Ausgleichsbuchung

        /// <summary>
        /// The balancing entry is one of the splits, so its current amount is already in the
        /// difference; adding the difference makes the split sum equal the main amount.
        /// </summary>
        internal void HandleAusgleichsbuchung(T splitablePoco) {
            decimal dif = GetDifference(splitablePoco);
            
            T ausgleichsbuchung = ExistsAusgleichsbuchung(splitablePoco);
            
            if (ausgleichsbuchung != null) {
                // berechnet die Diff. neu
                ausgleichsbuchung.Betrag = ausgleichsbuchung.Betrag.GetValueOrDefault() + dif;
                // A balancing entry that drops to zero is removed from the repository instead of
                // kept as a zero split.
                if (ausgleichsbuchung.Betrag == 0) {
                    UnitOfWork.GetRepository<T>().Delete(ausgleichsbuchung);
                }
            }
            else {
                ausgleichsbuchung = CreateNewAusgleichsbuchung(splitablePoco, dif);
                // Linking to the main booking makes the new entry part of its split set and so
                // part of later sums.
                ausgleichsbuchung.HauptSplit = splitablePoco;
            }
        }


        #endregion Behandlung der Ausgleichsbuchung

        #endregion
    }
}
