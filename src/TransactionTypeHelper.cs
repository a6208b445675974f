/*
 * Sorts TransactionType values into groups: deletions, edits, new standing or scheduled orders,
 * direct debits and transfers. It also maps a type and a booking location to a numeric booking
 * kind. Every method is static and keeps no state. Several are built from the others or delegate
 * to SepaUtils. The checks that take a lastschrift flag accept a SEPA standing or scheduled
 * offline type only when that flag is also true. ChangeIfSepalastschriftbeartbeiten and
 * GetBuchungsartByTransactionType turn a type into another type or into a code instead of testing
 * it.
 */
namespace Rendazo.DalraNex.Services {
    using Rendazo.DalraNex.LetsTrade.Constanten;
    using Rendazo.DalraNex.Services.Base.Enums;
    using Rendazo.DalraNex.Services.PocoEntities.HelperClasses;

    public class TransactionTypeHelper {
        /// <summary>
        /// Delegates to SepaUtils; IsSepaAllLastschrift, CanChangeLastExcuting and IsLastschrift
        /// build on this result.
        /// </summary>
        public static bool IsSepaLastschrift(TransactionType type) {
            return SepaUtils.IsSepaLastschrift(type);
        }

        /// <summary>
        /// Covers the plain, standing, SEPA standing, SEPA direct debit and SEPA scheduled
        /// deletions. SepaTerminUeberweisungLoeschen and the Ruecklastschrift deletion types are
        /// not part of this set.
        /// </summary>
        public static bool IsLoeschAuftrag(TransactionType type) {
            return type == TransactionType.DauerLoeschAuftrag ||
                   type == TransactionType.LoeschAuftrag ||
                   type == TransactionType.SepaDauerauftragLoeschen ||
                   type == TransactionType.SepaLastschriftLoeschen ||
                   type == TransactionType.SepaTerminLoeschen;
        }

        /// <summary>
        /// Edit types for standing and scheduled orders only. The SEPA direct debit, scheduled
        /// transfer and instant transfer edits are not included; IsAenderungsauftrag adds those.
        /// </summary>
        public static bool IsDauerTerminBearbeiten(TransactionType type) {
            return type == TransactionType.DauerBearbeiten ||
                   type == TransactionType.SepaDauerBearbeiten ||
                   type == TransactionType.DauerTerminBearbeiten ||
                   type == TransactionType.SepaTerminOfflineBearbeiten;
        }

        public static bool IsDauerTerminEinrichten(TransactionType type) {
            return type == TransactionType.DauerTerminFinanzkommissionseinreichung ||
                   type == TransactionType.SepaTerminOfflineEinreichen ||
                   type == TransactionType.DauerFinanzkommissionseinreichung ||
                   type == TransactionType.SepaDauerauftragAnlegen;
        }

        /// <summary>
        /// Takes the creation and edit types of standing orders but no scheduled-order types, plus
        /// whatever IsSepaLastschrift accepts.
        /// </summary>
        public static bool CanChangeLastExcuting(TransactionType type) {
            return type == TransactionType.DauerFinanzkommissionseinreichung ||
                   type == TransactionType.DauerBearbeiten ||
                   type == TransactionType.SepaDauerauftragAnlegen ||
                   type == TransactionType.SepaDauerBearbeiten ||
                   IsSepaLastschrift(type);
        }

        /// <summary>
        /// Accepts exactly the union of the types in IsDauerTerminBearbeiten and
        /// IsDauerTerminEinrichten. It keeps its own list, so changing either of those methods does
        /// not change this one.
        /// </summary>
        public static bool CheckAusfuehrungsdatum(TransactionType type) {
            return type == TransactionType.DauerTerminFinanzkommissionseinreichung ||
                   type == TransactionType.DauerFinanzkommissionseinreichung ||
                   type == TransactionType.DauerTerminBearbeiten ||
                   type == TransactionType.DauerBearbeiten ||
                   type == TransactionType.SepaDauerauftragAnlegen ||
                   type == TransactionType.SepaTerminOfflineEinreichen ||
                   type == TransactionType.SepaTerminOfflineBearbeiten ||
                   type == TransactionType.SepaDauerBearbeiten;
        }

        /// <summary>
        /// True only when t is one of the three SEPA standing-order types and lastschrift is true.
        /// For example, SepaDauerBearbeiten with false gives false, and any other type gives false
        /// whatever the flag.
        /// </summary>
        public static bool IsSepaDauerauftragLastschrift(TransactionType t, bool lastschrift) {
            if (t == TransactionType.SepaDauerauftragAnlegen ||
                t == TransactionType.SepaDauerauftragLoeschen ||
                t == TransactionType.SepaDauerBearbeiten) {
                if (lastschrift) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any of the three direct-debit checks holds. Types accepted by IsSepaLastschrift
        /// pass whatever the flag is, while the standing and scheduled offline types need
        /// lastschrift to be true.
        /// </summary>
        public static bool IsSepaAllLastschrift(TransactionType t, bool lastschrift) {
            if (IsSepaDauerauftragLastschrift(t, lastschrift) ||
                IsSepaLastschrift(t) ||
                IsSepaTerminOfflineLastschrift(t, lastschrift)) return true;

            return false;
        }

        /// <summary>
        /// Same pattern as IsSepaDauerauftragLastschrift, applied to the three SEPA scheduled
        /// offline types, whose delete type is SepaTerminLoeschen.
        /// </summary>
        public static bool IsSepaTerminOfflineLastschrift(TransactionType t, bool lastschrift) {
            if (t == TransactionType.SepaTerminOfflineEinreichen ||
                t == TransactionType.SepaTerminOfflineBearbeiten ||
                t == TransactionType.SepaTerminLoeschen) {
                if (lastschrift) return true;
            }

            return false;
        }

        public static bool IsSepaLastschriftbearbeiten(TransactionType t) {
            return SepaUtils.IsSepaLastschriftBearbeiten(t); 
        }

        public static bool IsSepaLastschriftEinrichten(TransactionType t) {
            return SepaUtils.IsSepaLastschriftEinrichten(t);
        }

        /// <summary>
        /// With lastschrift true this also accepts create and delete types, because
        /// IsSepaBearbeitenDauerauftragTerminLastschrift lists the Anlegen, Einreichen and Loeschen
        /// types as well as the edits.
        /// </summary>
        public static bool IsSepaLastschriftBearbeitenAll(TransactionType t, bool lastschrift) {
            if (IsSepaLastschriftbearbeiten(t) ||
                IsSepaBearbeitenDauerauftragTerminLastschrift(t, lastschrift)) return true;

            return false;
        }

        /// <summary>
        /// The six types listed here are the union of the types in IsSepaDauerauftragLastschrift
        /// and IsSepaTerminOfflineLastschrift. For the same arguments it therefore returns the OR
        /// of those two methods.
        /// </summary>
        public static bool IsSepaBearbeitenDauerauftragTerminLastschrift(TransactionType t, bool lastschrift) {
            if (t == TransactionType.SepaDauerBearbeiten ||
                t == TransactionType.SepaTerminOfflineBearbeiten ||
                t == TransactionType.SepaDauerauftragAnlegen ||
                t == TransactionType.SepaTerminOfflineEinreichen ||
                t == TransactionType.SepaTerminLoeschen ||
                t == TransactionType.SepaDauerauftragLoeschen) {
                if (lastschrift) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For types that IsSepaLastschriftbearbeiten accepts, the two listed edit types map to
        /// their create types and every other accepted type maps to SepaLastschrift. Rejected types
        /// come back unchanged. The two inner checks are reached only if SepaUtils accepts those
        /// types first.
        /// </summary>
        public static TransactionType ChangeIfSepalastschriftbeartbeiten(TransactionType t) {
            if (IsSepaLastschriftbearbeiten(t)) {
                if (t == TransactionType.SepaTerminUeberweisungBearbeiten) {
                    return TransactionType.SepaTerminUeberweisungAnlegen;
                } else if (t == TransactionType.BankenuebergreifendeSepaSofortUeberweisungBearbeiten) {
                    return TransactionType.BankenuebergreifendeSepaSofortUeberweisungAnlegen;
                }

                return TransactionType.SepaLastschrift;
            }

            return t;
        }

        /// <summary>
        /// The result starts at 0 and stays 0 for any type that has no case below.
        /// </summary>
        public static int GetBuchungsartByTransactionType(TransactionType transactionType, Buchungsstandort standort) {
            int buchungsart = 0;
            switch (transactionType) {
                case TransactionType.NormaleUeberweisung:
                case TransactionType.LoeschAuftrag:
                case TransactionType.DauerLoeschAuftrag:
                case TransactionType.EmpfangeneSepaUeberweisungGutschrift:
                    // Berlin gives 9; every other location, including Hauptsitz, gives 1.
                    if (standort == Buchungsstandort.Berlin) {
                        buchungsart = 9;
                    } else {
                        buchungsart = 1;
                    }

                    break;

                // Same Berlin rule, with 34 at other locations.
                case TransactionType.UmbuchungPostbank:
                case TransactionType.UmbuchungPostbankDatentraeger:
                    if (standort == Buchungsstandort.Berlin) {
                        buchungsart = 9;
                    } else {
                        buchungsart = 34;
                    }

                    break;

                // Same Berlin rule, with 48 at other locations.
                case TransactionType.SepaUeberweisungAnlegen:
                    if (standort == Buchungsstandort.Berlin) {
                        buchungsart = 9;
                    } else {
                        buchungsart = 48;
                    }

                    break;

                // These and the fixed codes that follow ignore the location.
                case TransactionType.SepaTerminLoeschen:
                case TransactionType.SepaDauerauftragLoeschen:
                case TransactionType.SepaTerminOfflineUeberweisungEinreichen:
                    buchungsart = 44;
                    break;

                case TransactionType.SepaTerminUeberweisungAnlegen:
                case TransactionType.SepaTerminUeberweisungLoeschen:
                case TransactionType.SepaTerminUeberweisungBearbeiten:
                    buchungsart = 53;
                    break;

                case TransactionType.DauerTerminBearbeiten:
                case TransactionType.DauerTerminFinanzkommissionseinreichung:
                case TransactionType.SepaTerminOfflineBearbeiten:
                case TransactionType.SepaTerminOfflineEinreichen:
                    // These two groups test Hauptsitz instead of Berlin. Hauptsitz gives 13 and
                    // any other location, including Berlin, gives 12; for example,
                    // SepaTerminOfflineEinreichen at Berlin yields 12.
                    if (standort == Buchungsstandort.Hauptsitz) {
                        buchungsart = 13;
                    } else {
                        buchungsart = 12;
                    }

                    break;

                case TransactionType.DauerBearbeiten:
                case TransactionType.DauerFinanzkommissionseinreichung:
                case TransactionType.SepaDauerauftragAnlegen:
                case TransactionType.SepaDauerBearbeiten:
                    // Standing orders follow the same shape one lower: 11 at Hauptsitz, 10 at any
                    // other location.
                    if (standort == Buchungsstandort.Hauptsitz) {
                        buchungsart = 11;
                    } else {
                        buchungsart = 10;
                    }

                    break;

                case TransactionType.SepaLastschrift:
                case TransactionType.SepaLastschriftBearbeiten:
                case TransactionType.SepaLastschriftLoeschen:
                    buchungsart = 49;
                    break;

                case TransactionType.LastschriftEinzug:
                    buchungsart = 2;
                    break;

                case TransactionType.SepaDauerauftragLoeschenRuecklastschrift:
                case TransactionType.SepaTerminLoeschenRuecklastschrift:
                case TransactionType.SepaLastschriftLoeschenRuecklastschrift:
                    buchungsart = 52;
                    break;

                case TransactionType.SepaRuecklastschriftAnzeigen:
                case TransactionType.SepaRuecklastschriftLoeschen:
                case TransactionType.SepaRuecklastschriftBearbeiten:
                    buchungsart = 51;
                    break;

                case TransactionType.BankenuebergreifendeSepaEmpfangUeberweisungAnlegen:
                case TransactionType.BankenuebergreifendeSepaEmpfangUeberweisungLoeschen:
                case TransactionType.BankenuebergreifendeSepaEmpfangUeberweisungBearbeiten:
                    buchungsart = 50;
                    break;

                case TransactionType.BankenuebergreifendeSepaSofortUeberweisungAnlegen:
                case TransactionType.BankenuebergreifendeSepaSofortUeberweisungBearbeiten:
                case TransactionType.BankenuebergreifendeSepaSofortUeberweisungLoeschen:
                    buchungsart = 56;
                    break;

                // Fixed 9 at every location, the same value that the Berlin branches above return.
                case TransactionType.InterneUmbuchung:
                    buchungsart = 9;
                    break;
            }

            return buchungsart;
        }

        /// <summary>
        /// Contains the four edit types of IsDauerTerminBearbeiten plus the SEPA direct debit,
        /// scheduled transfer and cross-bank instant transfer edits.
        /// </summary>
        public static bool IsAenderungsauftrag(TransactionType vorgang) {
            if (vorgang == TransactionType.DauerBearbeiten ||
                vorgang == TransactionType.DauerTerminBearbeiten ||
                vorgang == TransactionType.SepaTerminOfflineBearbeiten ||
                vorgang == TransactionType.SepaDauerBearbeiten ||
                vorgang == TransactionType.SepaLastschriftBearbeiten ||
                vorgang == TransactionType.SepaTerminUeberweisungBearbeiten ||
                vorgang == TransactionType.BankenuebergreifendeSepaSofortUeberweisungBearbeiten) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// UmbuchungPostbankDatentraeger and InterneUmbuchung are not in this set, although both
        /// have booking kinds in GetBuchungsartByTransactionType.
        /// </summary>
        public static bool IsUeberweiungOrUmbuchung(TransactionType vorgang) {
            return TransactionType.NormaleUeberweisung == vorgang ||
                   TransactionType.SepaUeberweisungAnlegen == vorgang ||
                   TransactionType.EmpfangeneSepaUeberweisungGutschrift == vorgang ||
                   TransactionType.UmbuchungPostbank == vorgang ||
                   TransactionType.SepaTerminOfflineUeberweisungEinreichen == vorgang;
        }

        /// <summary>
        /// Adds the non-SEPA LastschriftEinzug to the SepaUtils check. No lastschrift flag is taken
        /// here, so the flag-based checks above play no part.
        /// </summary>
        public static bool IsLastschrift(TransactionType vorgang) {
            return IsSepaLastschrift(vorgang) ||
                   vorgang == TransactionType.LastschriftEinzug;
        }
    }
}
