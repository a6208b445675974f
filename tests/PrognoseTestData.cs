/*
 * Builds forecast test data in two phases. Currencies and the split category are saved first and
 * the file is reopened. Accounts, categories, bookings, standing orders and a budget are then
 * added through the fresh default unit of work and saved once. The entities are exposed as
 * properties so tests can refer to them, and the data file is released on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Unity;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>
    /// A data file with two accounts (EUR and USD), bookings of each type, an outbox entry, standing orders, a
    /// monthly food budget with a subcategory and a split booking whose parts are 10 short, opened through the start.
    /// </summary>
    public sealed class PrognoseTestData : IDisposable
    {
        /// <summary>
        /// Fixed when the type is first used; every date below is derived from it.
        /// </summary>
        public static readonly DateTime Heute = DateTime.Today;
        public static readonly DateTime Monatsanfang = DateUtils.GetMonthStart(Heute);
        public static readonly DateTime NaechsterMonat = Monatsanfang.AddMonths(1);

        private readonly TestData _data;

        /// <summary>
        /// The module goes to TestData, which lets a test register its own services in the
        /// container.
        /// </summary>
        public PrognoseTestData(Action<IUnityContainer> module = null)
        {
            _data = new TestData(module);
            // Currencies and rates are read when the data file is opened, so they go in first.
            var uow = DataProviderContainer.DefaultUnitOfWork;
            // The split category takes the fixed ID Buchung.SplitKategorieID.
            uow.GetRepository<Kategorie>().Add(new Kategorie { KategorieID = Buchung.SplitKategorieID, Kategoriename = "Splittbuchung" });
            // USD with rate 1.25 and factor 100; its rate entry is dated two years back, before
            // every booking below.
            var dollar = new Waehrung { Kuerzel = "USD", HausWaehrung = false, Kurs = 1.25m, Faktor = 100 };
            uow.GetRepository<Waehrung>().Add(dollar);
            uow.GetRepository<WaehrungKur>().Add(new WaehrungKur { Waehrung = dollar, Datum = Heute.AddYears(-2), Kurs = 1.25m });
            uow.Save();
            _data.Reopen();

            // Everything is read anew after reopening rather than taken from the objects saved
            // before.
            Uow = DataProviderContainer.DefaultUnitOfWork;
            var splitKategorie = Uow.GetRepository<Kategorie>().GetById(Buchung.SplitKategorieID);
            // EUR is not added here; the opened data file is expected to bring it.
            Euro = Uow.GetRepository<Waehrung>().Single(w => w.Kuerzel == "EUR");
            Dollar = Uow.GetRepository<Waehrung>().Single(w => w.Kuerzel == "USD");

            Giro = Add(new Konto { Kontoname = "Giro", KontoAktiv = true, KontotypID = 101, Waehrung = Euro, LUAbfrage = Heute.AddDays(-2) });
            DollarKonto = Add(new Konto { Kontoname = "Dollar", KontoAktiv = true, KontotypID = 101, Waehrung = Dollar });
            Lebensmittel = Add(new Kategorie { Kategoriename = "Lebensmittel", BaumID = 1 });
            Obst = Add(new Kategorie { Kategoriename = "Obst", BaumID = 1, ParentKategorie = Lebensmittel });
            Miete = Add(new Kategorie { Kategoriename = "Miete", BaumID = 1 });

            Gebucht = AddBuchung(Giro, 0, Monatsanfang, -50m, Lebensmittel);
            // AddBuchung copies the amount as the home amount, which fits only euro accounts; here
            // 200 at 1.25 gives 160.
            AddBuchung(DollarKonto, 0, Heute.AddDays(-1), 200m, null).BetragHauswaehrung = 160m;
            Erwartet = AddBuchung(Giro, 2, Heute, -20m, null);
            Ueberfaellig = AddBuchung(Giro, 2, Heute.AddDays(-5), -15m, null);
            Vorgemerkt = AddBuchung(Giro, 4, Heute.AddDays(-1), -7m, null);
            VorgemerktZukuenftig = AddBuchung(Giro, 4, Heute.AddDays(3), -8m, null);
            Zukuenftig = AddBuchung(Giro, 3, Heute.AddDays(5), -12m, null);
            Anstehend = AddBuchung(Giro, 1, Heute.AddDays(1), -30m, null);
            // The outbox entry belongs to the booking Anstehend.
            Add(new Ausgangskorb { Buchung = Anstehend, AkAktiv = 2 });

            // Split totals -100 while its two parts sum to -90, leaving 10 unassigned.
            Split = AddBuchung(Giro, 0, Heute.AddDays(-3), -100m, splitKategorie);
            foreach (var betrag in new[] { -60m, -30m })
            {
                // Parts point to their parent through SplittID, read right after Add and before
                // the single Save.
                AddBuchung(Giro, 0, Heute.AddDays(-3), betrag, Miete).SplittID = Split.BuchungID;
            }

            // Monthly standing orders (Turnus 1), one per account, both starting next month.
            MieteTermin = Add(new Termin { Konto = Giro, Betrag = -100m, KategorieID1 = Miete.KategorieID, Verwendungszweck = "Miete", NaechsteAusfuehrung = NaechsterMonat, Turnus = 1, Aktiv = true });
            Add(new Termin { Konto = DollarKonto, Betrag = -100m, KategorieID1 = Obst.KategorieID, Verwendungszweck = "Obstkiste", NaechsteAusfuehrung = NaechsterMonat, Turnus = 1, Aktiv = true });

            // Run after all categories, including Obst under Lebensmittel, have been added and
            // before the budget that takes subcategories along.
            TrieCode.UpdateTrieCode(Uow.GetRepository<Kategorie>().ToList());
            Budget = Add(new Budget { Bezeichnung = "Essen", Intervall = (int)BudgetIntervall.Monat, Typ = (int)BudgetTyp.Ausgang, PrognoseBeruecksichtigen = true });
            // -300 per month from a year before this month's start; BudgetID is used before
            // saving, as with the split parts.
            Add(new BudgetDetail { BudgetID = Budget.BudgetID, StartDatum = Monatsanfang.AddYears(-1), Typ = (int)BudgetDetailTyp.Intervall, Betrag = -300m });
            // With subcategories, bookings in Obst also count towards the food budget.
            Add(new BudgetZuordnung { BudgetID = Budget.BudgetID, Kategorie = Lebensmittel, MitUnterkategorien = true });
            Uow.Save();
        }

        public IUnitOfWork Uow { get; }

        public IUnityContainer Container => _data.Container;

        public Waehrung Euro { get; }

        public Waehrung Dollar { get; }

        public Konto Giro { get; }

        public Konto DollarKonto { get; }

        public Kategorie Lebensmittel { get; }

        public Kategorie Obst { get; }

        public Kategorie Miete { get; }

        public Buchung Gebucht { get; }

        public Buchung Erwartet { get; }

        public Buchung Ueberfaellig { get; }

        public Buchung Vorgemerkt { get; }

        public Buchung VorgemerktZukuenftig { get; }

        public Buchung Zukuenftig { get; }

        public Buchung Anstehend { get; }

        public Buchung Split { get; }

        public Termin MieteTermin { get; }

        public Budget Budget { get; }

        /// <summary>
        /// Only queues the entity in the unit of work; nothing is stored until Uow.Save. The entity
        /// is returned so calls can be used inline.
        /// </summary>
        public T Add<T>(T entity) where T : PocoBase
        {
            Uow.GetRepository<T>().Add(entity);
            return entity;
        }

        public Buchung AddBuchung(Konto konto, int typ, DateTime valuta, decimal betrag, Kategorie kategorie)
        {
            // Valuta and booking date are the same, and the home amount equals the amount until
            // the caller changes it.
            return Add(new Buchung { Konto = konto, Buchungstyp = typ, Valuta = valuta, Buchungsdatum = valuta, Betrag = betrag, BetragHauswaehrung = betrag, Kategorie1 = kategorie });
        }

        public void Dispose()
        {
            // All cleanup is left to TestData.
            _data.Dispose();
        }
    }
}
