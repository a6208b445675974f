/*
 * Brings stored data into line with the features the current product license allows, by undoing
 * data that belongs to features the license no longer grants. Check loads accounts and start
 * pages. When any mismatch is found, it also loads all bookings and outbox entries, collects what
 * each lost feature would remove, and builds a German summary of the changes. In silent mode,
 * listed changes are refused. Otherwise they are shown in a notice that must be confirmed, and
 * only then are the Remove and Switch helpers run and the unit of work saved. Three database flags
 * record which features were allowed at the last completed run, and Check rewrites them from the
 * license whenever it isn't cancelled.
 */
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Hinweise;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.DalraNex.Services.PocoEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Holds no fields; the three flag properties read and write database-scope configuration, so
    /// what Check detects depends on what earlier runs stored.
    /// </summary>
    public class DerivatCheck
    {
        /// <summary>
        /// Stored flag for whether categories were allowed at the last completed check. Its default
        /// is the current license value, so with no stored key it equals the license and Check sees
        /// nothing lost; for example, a license without categories and no key gives false.
        /// </summary>
        private bool CategoriesInDBAllowed
        {
            get
            {
                return Config.GetBoolProperty("DerivatCheck", "CategoriesAllowed", LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Kategorien));
            }
            set
            {
                Config.SetProperty(Config.Scope.Database, "DerivatCheck", "CategoriesAllowed", value);
            }
        }

        /// <summary>
        /// Same pattern as CategoriesInDBAllowed, for split bookings.
        /// </summary>
        private bool SplitInDBAllowed
        {
            get
            {
                return Config.GetBoolProperty("DerivatCheck", "SplitAllowed", LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Splitbuchung));
            }
            set
            {
                Config.SetProperty(Config.Scope.Database, "DerivatCheck", "SplitAllowed", value);
            }
        }

        /// <summary>
        /// Same pattern as CategoriesInDBAllowed, for transfers between accounts.
        /// </summary>
        private bool UmbuchungInDBAllowed
        {
            get
            {
                return Config.GetBoolProperty("DerivatCheck", "UmbuchungAllowed", LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Umbuchungen));
            }
            set
            {
                Config.SetProperty(Config.Scope.Database, "DerivatCheck", "UmbuchungAllowed", value);
            }
        }

        /// <summary>
        /// Throws OperationCanceledException when changes would be made but silent is true or the
        /// notice isn't confirmed. The exception skips both the save and the flag update at the
        /// end, so the same mismatch is found again on the next call.
        /// </summary>
        public void Check(bool silent)
        {
            IEntityRepository<Konto> accountRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>();
            IEnumerable<Konto> accountCollection = accountRepository.GetAll();

            IEnumerable<Konto> illegalAccounts = GetIllegalAccounts(accountCollection);
            IEnumerable<Konto> onlineAccounts = GetOnlineAccounts(accountCollection);

            IEntityRepository<Startseite> dashboardRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<Startseite>();
            IEnumerable<Startseite> dashboardCollection = dashboardRepository.GetAll();

            // A feature counts as lost only when the license forbids it now and the stored flag
            // shows it was allowed before; split bookings forbidden with SplitAllowed stored as
            // true gives true here.
            bool categoryFormerAllowed = !LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Kategorien) && CategoriesInDBAllowed;
            bool splitFormerAllowed = !LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Splitbuchung) && SplitInDBAllowed;
            bool umbuchungFormerAllowed = !LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Umbuchungen) && UmbuchungInDBAllowed;
            // Online accounts and start pages are judged from the data itself rather than a stored
            // flag: any online account under a license without online transactions, or more than
            // one start page without multi-page support.
            bool onlineaccountFormerAllowed = !LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Online) && onlineAccounts.Any();
            bool illegalAccountExsistence = illegalAccounts.Any();
            bool dashboardFormerAllowed = !LicenseService.ProduktConfig.Features.IsAllowed(DashboardFeatures.MehrereDashboardSeiten) && dashboardCollection.Count() > 1;
            // Both values come straight from the license, so if Onlinecenter is allowed or
            // Onlinebanking is forbidden, anyChange is true and bookings and outbox are loaded on
            // every call.
            bool onlineCenterFormerAllowed = LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Onlinecenter);
            bool onlineCenterFormerForbidden = !LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Onlinebanking);
            bool anyChange = categoryFormerAllowed || splitFormerAllowed || umbuchungFormerAllowed
                || onlineaccountFormerAllowed || illegalAccountExsistence || dashboardFormerAllowed
                || onlineCenterFormerAllowed || onlineCenterFormerForbidden;

            // With no mismatch nothing is loaded or changed, and only the stored flags are
            // rewritten below.
            if (anyChange)
            {
                IEntityRepository<Buchung> transactionRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<Buchung>();
                IEnumerable<Buchung> transactionCollection = transactionRepository.GetAll();
                IEntityRepository<Ausgangskorb> ausgangskorbRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<Ausgangskorb>();
                IEnumerable<Ausgangskorb> ausgangskorbCollection = ausgangskorbRepository.GetAll();
                // These stay null unless their flag is set; the removal steps read them only under
                // the same flag, which is why each flag is cleared when its list turns out empty.
                IEnumerable<Buchung> categorizedTransactions = null;
                IEnumerable<Buchung> splitTransactions = null;
                IEnumerable<Buchung> umbuchungen = null;
                IEnumerable<Buchung> depotTransactions = null;

                StringBuilder changesSB = new StringBuilder();

                changesSB.AppendLine();

                bool anyDerivatCheckChange = false;

                if (categoryFormerAllowed)
                {
                    // The count is one per set category slot, not per booking: two bookings, one
                    // with slots 1 and 3 set and one with slot 2, give "- 3 Kategorie(n)
                    // zurücksetzen".
                    categorizedTransactions = GetCategorizedTransactions(transactionCollection);
                    if (categorizedTransactions.Any())
                    {
                        changesSB.AppendLine("- " + (categorizedTransactions.Count()).ToString() + " Kategorie(n) zurücksetzen");
                        anyDerivatCheckChange = true;
                    }
                    else
                    {
                        // Clearing the flag skips RemoveCategories later; the stored flag is still
                        // overwritten at the end, so this case isn't examined again.
                        categoryFormerAllowed = false;
                    }
                }
                if (splitFormerAllowed)
                {
                    splitTransactions = GetSplitTransactions(transactionCollection);
                    if (splitTransactions.Any())
                    {
                        changesSB.AppendLine("- " + (splitTransactions.Count()).ToString() + " Splitbuchung(en) löschen");
                        anyDerivatCheckChange = true;
                    }
                    else
                    {
                        splitFormerAllowed = false;
                    }
                }
                if (umbuchungFormerAllowed)
                {
                    umbuchungen = GetUmbuchungen(transactionCollection);
                    if (umbuchungen.Any())
                    {
                        changesSB.AppendLine("- " + (umbuchungen.Count()).ToString() + " Umbuchung(en) zurücksetzen");
                        anyDerivatCheckChange = true;
                    }
                    else
                    {
                        umbuchungFormerAllowed = false;
                    }
                }
                if (illegalAccounts.Any())
                {
                    string illegalAccountNames = string.Empty;
                    foreach (Konto illegalAccount in illegalAccounts)
                    {
                        illegalAccountNames += "\"" + illegalAccount.Kontoname + "\", ";
                    }
                    // TrimEnd strips the trailing comma and space: accounts A and B build "A",
                    // "B",  and end as "A", "B". The closing quote stops the trim before it
                    // reaches a name.
                    illegalAccountNames = illegalAccountNames.TrimEnd(", ".ToCharArray());
                    changesSB.AppendLine("- Löschen der Konten " + illegalAccountNames);
                    anyDerivatCheckChange = true;
                }

                if (onlineaccountFormerAllowed && onlineAccounts.Any())
                {
                    var onlineAccountDescription = onlineAccounts.Count() == 1 ? "- 1 Konto offline stellen" : "- " + (onlineAccounts.Count()).ToString() + " Konten offline stellen";

                    changesSB.AppendLine(onlineAccountDescription);
                    anyDerivatCheckChange = true;
                }

                // Outbox entries go when online accounts are lost or online banking is forbidden;
                // the singular wording is used for exactly one entry.
                if ((onlineaccountFormerAllowed || onlineCenterFormerForbidden) && ausgangskorbCollection.Any())
                {
                    string onlinecenterInfo = ausgangskorbCollection.Count() == 1
                        ? "- Einen Eintrag aus dem Onlinecenter entfernen"
                        : "- " + (ausgangskorbCollection.Count()).ToString() + " Einträge aus dem Onlinecenter entfernen";

                    changesSB.AppendLine(onlinecenterInfo);
                    anyDerivatCheckChange = true;
                }

                if (dashboardFormerAllowed)
                {
                    // One page is kept, so the count leaves it out: three pages give "- 2
                    // Startseiten entfernen", and two pages give "- Eine Startseite entfernen".
                    string dashboardInfo = dashboardCollection.Count() - 1 == 1 ? "- Eine Startseite entfernen" : "- " + (dashboardCollection.Count() - 1).ToString() + " Startseiten entfernen";

                    changesSB.AppendLine(dashboardInfo);
                    anyDerivatCheckChange = true;
                }

                if (onlineCenterFormerAllowed)
                {
                    // Bookings without an account are skipped. These depot bookings are not added
                    // to the summary and don't set anyDerivatCheckChange; the flag is cleared when
                    // there are none, so RemoveDepotBookings runs only with something to delete.
                    depotTransactions = transactionCollection.Where(b => b.Konto != null && b.Konto.IsWertpapierDepot);
                    if (!depotTransactions.Any())
                    {
                        onlineCenterFormerAllowed = false;
                    }
                }

                // The prompt comes before any change, so cancelling leaves data and stored flags
                // untouched.
                if (anyDerivatCheckChange)
                {
                    if (silent)
                    {
                        throw new OperationCanceledException("DerivatCheck abgebrochen");
                    }

                    HinweisProvider.SetParameter("Produkt", LicenseService.ProduktConfig.ApplikationsName);
                    HinweisProvider.SetParameter("Anpassungen", changesSB.ToString());
                    // Only a result of 4 lets the removals run; any other result cancels with the
                    // same exception as silent mode.
                    if (HinweisProvider.Show(HinweisKonstanten.HDerivatPruefung) != 4)
                    {
                        throw new OperationCanceledException("DerivatCheck abgebrochen");
                    }
                }

                // Only flags still set after the checks above are acted on; entity changes and
                // repository deletes are persisted together by the Save call below.
                if (categoryFormerAllowed)
                {
                    RemoveCategories(categorizedTransactions);
                }
                if (splitFormerAllowed)
                {
                    RemoveSplitTransactions(splitTransactions, transactionRepository);
                }
                if (umbuchungFormerAllowed)
                {
                    RemoveUmbuchungen(umbuchungen);
                }
                if (illegalAccounts.Any())
                {
                    RemoveIllegalAccounts(illegalAccounts, accountRepository);
                }
                // Online accounts are taken offline and the whole outbox is deleted with them; the
                // outbox can also be deleted by the next step.
                if (onlineaccountFormerAllowed)
                {
                    SwitchOnlineAccounts(onlineAccounts);
                    RemoveAusgangskorb(ausgangskorbCollection, ausgangskorbRepository);
                }
                if (onlineCenterFormerForbidden)
                {
                    RemoveAusgangskorb(ausgangskorbCollection, ausgangskorbRepository);
                }
                if (dashboardFormerAllowed)
                {
                    RemoveDashboardPages(dashboardCollection, dashboardRepository);
                }
                if (onlineCenterFormerAllowed)
                {
                    RemoveDepotBookings(depotTransactions, transactionRepository);
                }
                // Online BSE processing is switched off in configuration when unlicensed; this
                // only happens on runs where anyChange was true.
                if (!LicenseService.ProduktConfig.Features.IsAllowed(BSEFeatures.OnlineverarbeitungBSE))
                {
                    Config.SetProperty(Config.Scope.Database, "User", "OnlineBSEEnabled", 0);
                }

                DataProviderContainer.DefaultUnitOfWork.Save();
            }

            // Update license database status
            CategoriesInDBAllowed = LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Kategorien);
            // Reached after a successful save or when nothing needed changing, so the next Check
            // compares against the license as it is now.
            SplitInDBAllowed = LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Splitbuchung);
            UmbuchungInDBAllowed = LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Umbuchungen);
        }

        private void RemoveSplitTransactions(IEnumerable<Buchung> splitTransactions, IEntityRepository<Buchung> transactionRepository)
        {
            // ToList materialises the lazy Where from GetSplitTransactions first, so the loop
            // doesn't enumerate that query while entities are being deleted.
            foreach (Buchung splitTransaction in splitTransactions.ToList())
            {
                transactionRepository.Delete(splitTransaction);
            }
        }

        private IEnumerable<Buchung> GetSplitTransactions(IEnumerable<Buchung> transactions)
        {
            // Returns a lazy query; Check enumerates it for Any, for Count and again for the
            // deletion.
            return transactions.Where(t => t.SplittID.HasValue);
        }

        /// <summary>
        /// A booking with several category slots set is added once per slot, so the list can hold
        /// duplicates; RemoveCategories then resets such a booking more than once, with no further
        /// effect.
        /// </summary>
        private static IEnumerable<Buchung> GetCategorizedTransactions(IEnumerable<Buchung> transactions)
        {
            List<Buchung> returnList = new List<Buchung>();

            var kategorie1transactions = transactions.Where(b => b.KategorieID1.GetValueOrDefault() != 0);
            returnList.AddRange(kategorie1transactions);

            var kategorie2transactions = transactions.Where(b => b.KategorieID2.GetValueOrDefault() != 0);
            returnList.AddRange(kategorie2transactions);

            var kategorie3transactions = transactions.Where(b => b.KategorieID3.GetValueOrDefault() != 0);
            returnList.AddRange(kategorie3transactions);

            var kategorie4transactions = transactions.Where(b => b.KategorieID4.GetValueOrDefault() != 0);
            returnList.AddRange(kategorie4transactions);

            var kategorie5transactions = transactions.Where(b => b.KategorieID5.GetValueOrDefault() != 0);
            returnList.AddRange(kategorie5transactions);

            return returnList;
        }

        private static IEnumerable<Buchung> GetUmbuchungen(IEnumerable<Buchung> transactions)
        {
            // Both zero and null mean no counter account, so only bookings linked to another
            // account count as transfers.
            return transactions.Where(t => t.GegenkontoID != 0 && t.GegenkontoID != null);
        }

        private static IEnumerable<Konto> GetIllegalAccounts(IEnumerable<Konto> accounts)
        {
            List<Konto> illegalAccounts = new List<Konto>();

            var kontoArts = KontoartFactory.GetKontoartCollection().Select(k => k.KontoTypId);

            foreach (var account in accounts)
            {
                // An account is illegal when its type id is not among the types the factory yields
                // and its type isn't AccountType.Covervalue.
                if (!kontoArts.Contains(account.KontotypID) && account.Kontotyp.AccountType != AccountType.Covervalue)
                {
                    illegalAccounts.Add(account);
                }
            }
            return illegalAccounts;
        }

        private static IEnumerable<Konto> GetOnlineAccounts(IEnumerable<Konto> accounts)
        {
            return accounts.Where(a => a.IsOnlineKonto);
        }

        private static void RemoveCategories(IEnumerable<Buchung> transactions)
        {
            foreach (Buchung transaction in transactions)
            {
                transaction.KategorieID1 = 0;
                transaction.KategorieID2 = 0;
                transaction.KategorieID3 = 0;
                transaction.KategorieID4 = 0;
                transaction.KategorieID5 = 0;
            }
        }

        private static void RemoveUmbuchungen(IEnumerable<Buchung> transactions)
        {
            foreach (Buchung transaction in transactions)
            {
                // Clearing both the counter account and the paired booking link means
                // GetUmbuchungen no longer matches this booking.
                transaction.GegenkontoID = null;
                transaction.GegenBuchungID = null;
            }
        }

        private static void RemoveIllegalAccounts(IEnumerable<Konto> illegalAccounts, IEntityRepository<Konto> accountRepository)
        {
            // The list is copied before deleting, as in RemoveSplitTransactions.
            foreach (Konto account in illegalAccounts.ToList())
            {
                accountRepository.Delete(account);
            }
        }

        private static void SwitchOnlineAccounts(IEnumerable<Konto> accounts)
        {
            foreach (Konto account in accounts)
            {
                // Setting OnlineZugang to 0 is how Check takes an account offline.
                account.OnlineZugang = 0;
            }
        }

        private void RemoveAusgangskorb(IEnumerable<Ausgangskorb> ausgangskoerbe, IEntityRepository<Ausgangskorb> ausgangskorbRepository)
        {
            // The outbox sequence is copied first, so deleting entries doesn't disturb the loop
            // over it.
            foreach (Ausgangskorb ausgangskorb in ausgangskoerbe.ToList())
            {
                ausgangskorbRepository.Delete(ausgangskorb);
            }
        }

        private void RemoveDashboardPages(IEnumerable<Startseite> dashboardPages, IEntityRepository<Startseite> dashboardRepository)
        {
            // Keeps the page with id 1 or the name "Meine Finanzen", otherwise the first page; for
            // example, pages 2, 1 and 5 keep page 1. With no pages, nothing is deleted.
            Startseite startseiteToKeep = dashboardPages.FirstOrDefault(d => d.StartseiteID == 1 || d.Bezeichnung == "Meine Finanzen") ?? dashboardPages.FirstOrDefault();
            if (startseiteToKeep == null)
            {
                return;
            }

            foreach (Startseite startseiteToDelete in dashboardPages.ToList())
            {
                // Compares references against the kept instance; every other page is deleted.
                if (startseiteToDelete != startseiteToKeep)
                {
                    dashboardRepository.Delete(startseiteToDelete);
                }
            }
        }

        private void RemoveDepotBookings(IEnumerable<Buchung> depotBookings, IEntityRepository<Buchung> transactionRepository)
        {
            // Deletes the depot bookings themselves, not just their links to the account.
            foreach (Buchung depotBooking in depotBookings.ToList())
            {
                transactionRepository.Delete(depotBooking);
            }
        }
    }
}
