/*
 * Runs each database maintenance step against a test data file that holds the fault the step
 * repairs, then checks the saved outcome. Each test adds entities to the default unit of work
 * through Neu. NeueArgs then saves them and opens the separate "Datenbankpflege" unit of work that
 * the step works in. Ausfuehren runs the step and saves that unit of work, and the checks read
 * rows back through a fresh "Pruefung" unit of work and the maintenance log table. Setup must
 * therefore be finished before NeueArgs is called, or the step would not see it.
 */
using System;
using System.IO;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Datenbankpflege;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using Unity;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>Each maintenance step on a data file with the fault it repairs, run and saved as the maintenance run does.</summary>
    [Collection("Start")]
    public class DbPflegeTests
    {
        /// <summary>
        /// Creates the entity in the default unit of work, lets the caller fill it in, adds it and
        /// returns it so later setup can reference it or its ID. Nothing is saved here; NeueArgs
        /// does that.
        /// </summary>
        private static T Neu<T>(Action<T> werte) where T : PocoBase
        {
            var repository = DataProviderContainer.DefaultUnitOfWork.GetRepository<T>();
            var entity = repository.CreateObject();
            werte(entity);
            repository.Add(entity);
            return entity;
        }

        private static DbPflegeArgs NeueArgs()
        {
            // The save must come first: the step reads through its own unit of work, so anything
            // still pending in the default one would not be there for it to repair.
            DataProviderContainer.DefaultUnitOfWork.Save();
            return new DbPflegeArgs(true, DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Datenbankpflege", NotificationMethod.WPF));
        }

        /// <summary>Runs the step, saves it as the maintenance run does and gives back the text log.</summary>
        private static string Ausfuehren(DbPflegeItem item)
        {
            // A step that reports failure fails the test, and the save is skipped when the step
            // changed nothing.
            Assert.True(item.Execute());
            if (item.Args.Data.Changed())
            {
                item.Args.Data.Save();
            }
            return item.Args.Utils.LogMessage;
        }

        /// <summary>
        /// Each call opens a fresh "Pruefung" unit of work, so the value comes from the saved
        /// database and not from the objects the test still holds. A deleted row comes back as
        /// null, which the tests assert.
        /// </summary>
        private static T Gespeichert<T>(int id) where T : PocoBase
        {
            return DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefung", NotificationMethod.None).GetRepository<T>().GetById(id);
        }

        /// <summary>
        /// Maps each maintenance log type to the IDs of the rows its entries refer to. A type with
        /// no entries yields an empty sequence, so the checks can compare whole sets.
        /// </summary>
        private static ILookup<LogDBPflegeTyp, int> Protokoll()
        {
            return DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefung", NotificationMethod.None)
                .GetRepository<LogDBPflege>().GetAll().ToLookup(l => l.Typ, l => l.ReferenzID);
        }

        [Fact]
        public void BackupIsMadeAndRemovedAfterACleanRunAndKeptAfterAFailedOne()
        {
            using (var data = new TestData())
            using (var args = NeueArgs())
            {
                new DbPflegeBackup(args).Execute();
                new DbPflegeEinleitung(args).Execute();
                // Right after the backup and the introduction step, the copy exists and still has
                // the same text as the data file.
                Assert.True(File.Exists(args.BackupFileName));
                Assert.Equal(File.ReadAllText(data.DataFile), File.ReadAllText(args.BackupFileName));
                // With no failed step counted, the closing step deletes the copy, and the log
                // carries the heading of the run summary.
                new DbPflegeBackupDone(args).Execute();
                Assert.False(File.Exists(args.BackupFileName));
                Assert.Contains("Folgende Prüfungen/Änderungen wurden durchgeführt:", args.Utils.LogMessage);

                new DbPflegeBackup(args).Execute();
                // One failed step is enough for the closing step to keep the copy and write its
                // path into the log.
                args.ExecuteNOk = 1;
                new DbPflegeBackupDone(args).Execute();
                Assert.True(File.Exists(args.BackupFileName));
                Assert.Contains(args.BackupFileName, args.Utils.LogMessage);
                // Removes the copy that the closing step kept because of the failed step.
                File.Delete(args.BackupFileName);
            }
        }

        [Fact]
        public void StepsTickTheProgressAsOftenAsTheyReport()
        {
            using (var data = new TestData())
            {
                // The current log file and level are kept here and restored in finally, so later
                // tests log as before. Meanwhile logging goes at Debug level to a file in the test
                // folder, where the progress lines are written.
                var logFile = DefaultLogging.LogFile;
                var logLevel = DefaultLogging.LogLevel;
                DefaultLogging.LogFile = Path.Combine(data.Folder, "Log.txt");
                DefaultLogging.LogLevel = RendazoLogLevel.Debug;
                try
                {
                    using (var args = new DbPflegeArgs(false, DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Datenbankpflege")))
                    {
                        foreach (var item in new DbPflegeItem[] { new DbPflegeSplitts(args), new DbPflegeDepotBuchungen(args), new DbPflegeUmbuchungen(args) })
                        {
                            // Progress starts over with the step's own declared Steps, and the
                            // check requires the last logged line to read 100% once the step has
                            // run.
                            args.Utils.InitProgress(item.Name, item.Steps);
                            item.Execute();
                            Assert.EndsWith("Fortschritt 100%", File.ReadAllLines(DefaultLogging.LogFile).Last());
                        }
                    }
                }
                finally
                {
                    DefaultLogging.LogFile = logFile;
                    DefaultLogging.LogLevel = logLevel;
                }
            }
        }

        [Fact]
        public void PayeeNamesFollowTheAddress()
        {
            using (new TestData())
            {
                // One address, "Stadtwerke", is referred to by a booking with a shortened payee
                // name, by that booking's outbox entry, by a fuel receipt as its station and by an
                // appointment. Two other fuel receipts point at IDs 999 and 998, which the checks
                // expect to be cleared.
                var adresse = Neu<Adresse>(a => a.SpeichernUnter = "Stadtwerke");
                // Only the bank connection is marked as payee; the checks expect the address
                // itself to carry the flag afterwards.
                Neu<Bankverbindung>(b => { b.AdresseID = adresse.AdresseID; b.AlsEmpfaengerVerwenden = true; });
                var konto = Neu<Konto>(k => k.Kontoname = "Giro");
                var buchung = Neu<Buchung>(b => { b.Konto = konto; b.Adresse = adresse; b.Empfaenger = "Stadtw."; });
                var korb = Neu<Ausgangskorb>(k => { k.BuchungID = buchung.BuchungID; k.AkEmpfName = "alt"; });
                var ohneTankstelle = Neu<VDAutoBenzin>(v => v.TankstelleID = 999);
                var tankstelle = Neu<VDAutoBenzin>(v => { v.TankstelleID = adresse.AdresseID; v.Tankstelle = "Tanke"; });
                var ohneAdresse = Neu<VDAutoBenzin>(v => v.AdresseID = 998);
                var termin = Neu<Termin>(t => { t.EmpfAdresseID = adresse.AdresseID; t.Empfaenger = "alt"; });

                // The step leaves this database setting as it is; resetting the user data is what
                // sets it back to 0.
                Config.SetProperty(Config.Scope.Database, "Buchungsverwaltung", "UpdateEmpfaenger", 5);
                using (var args = NeueArgs())
                {
                    var log = Ausfuehren(new DbPflegeEmpfaenger(args));
                    Assert.Contains("1 Adressen \"Als Empfänger verwenden\"", log);
                    // The six assignments are the booking, the outbox entry, the three fuel
                    // receipts and the appointment. The log table records the booking, the three
                    // receipts and the appointment, but the outbox entry appears under none of the
                    // types checked.
                    Assert.Contains("6 Empfängerzuordnungen", log);
                    Assert.Equal(5, Config.GetIntProperty("Buchungsverwaltung", "UpdateEmpfaenger", 0));
                    args.Utils.ResetUserDaten();
                    Assert.Equal(0, Config.GetIntProperty("Buchungsverwaltung", "UpdateEmpfaenger", 0));
                }

                Assert.True(Gespeichert<Adresse>(adresse.AdresseID).AlsEmpfaengerVerwenden);
                Assert.Equal("Stadtwerke", Gespeichert<Buchung>(buchung.BuchungID).Empfaenger);
                Assert.Equal("Stadtwerke", Gespeichert<Ausgangskorb>(korb.AusgangskorbID).AkEmpfName);
                // Dangling station and address IDs are cleared to null. The receipt that does
                // point at the address gets its station name replaced by the address's name.
                Assert.Null(Gespeichert<VDAutoBenzin>(ohneTankstelle.VDAutoBenzinID).TankstelleID);
                Assert.Equal("Stadtwerke", Gespeichert<VDAutoBenzin>(tankstelle.VDAutoBenzinID).Tankstelle);
                Assert.Null(Gespeichert<VDAutoBenzin>(ohneAdresse.VDAutoBenzinID).AdresseID);
                Assert.Equal("Stadtwerke", Gespeichert<Termin>(termin.TerminID).Empfaenger);
                var protokoll = Protokoll();
                Assert.Equal(new[] { buchung.BuchungID }, protokoll[LogDBPflegeTyp.EmpfaengerZuordnungsPflegeBuchung]);
                Assert.Equal(3, protokoll[LogDBPflegeTyp.EmpfaengerTankbelege].Count());
                Assert.Equal(new[] { termin.TerminID }, protokoll[LogDBPflegeTyp.EmpfaengerZuordnungsPflegeTerminen]);
            }
        }

        [Fact]
        public void CategoryTreeKeepsKeineDropsTreeZeroBreaksForeignAndCyclicParentsAndRenumbers()
        {
            using (new TestData())
            {
                // Category 0 is created with AllowIdZero set and the name "Nichts"; the step is
                // expected to rename it "Keine".
                Neu<Kategorie>(k => { k.AllowIdZero = true; k.KategorieID = 0; k.BaumID = 0; k.Kategoriename = "Nichts"; });
                // "Miete" hangs under "Wohnen" in tree 1, and "Strom" in tree 1 has a parent from
                // tree 2. E and F are each other's parent. "Verwaist" has tree 0 while a booking
                // still uses it as its second category.
                var wohnen = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "Wohnen"; });
                var miete = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "Miete"; k.ParentKategorie = wohnen; });
                var fremd = Neu<Kategorie>(k => { k.BaumID = 2; k.Kategoriename = "Firma"; });
                var strom = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "Strom"; k.ParentKategorie = fremd; });
                var e = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "E"; });
                var f = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "F"; k.ParentKategorie = e; });
                // E's parent can only be set once F exists, which closes the cycle E→F→E.
                e.ParentKategorie = f;
                var ohneBaum = Neu<Kategorie>(k => { k.BaumID = 0; k.Kategoriename = "Verwaist"; });
                var buchung = Neu<Buchung>(b => b.KategorieID2 = ohneBaum.KategorieID);

                using (var args = NeueArgs())
                {
                    Assert.Contains("4 Überkategoriezuordnungen", Ausfuehren(new DbPflegeParentKategorie(args)));
                }

                Assert.Equal("Keine", Gespeichert<Kategorie>(0).Kategoriename);
                // The other tree-0 category is deleted, and the booking's reference to it falls
                // back to 0.
                Assert.Null(Gespeichert<Kategorie>(ohneBaum.KategorieID));
                Assert.Equal(0, Gespeichert<Buchung>(buchung.BuchungID).KategorieID2);
                Assert.Null(Gespeichert<Kategorie>(strom.KategorieID).ParentKategorieID);
                // The cycle is broken at E only: E becomes a root and F stays under E.
                Assert.Null(Gespeichert<Kategorie>(e.KategorieID).ParentKategorieID);
                Assert.Equal(e.KategorieID, Gespeichert<Kategorie>(f.KategorieID).ParentKategorieID);
                var oben = Gespeichert<Kategorie>(wohnen.KategorieID);
                var unten = Gespeichert<Kategorie>(miete.KategorieID);
                // Left and right numbers form nested intervals: a child's pair lies strictly
                // inside its parent's. Strom, now a root, is numbered after the whole "Wohnen"
                // range.
                Assert.True(oben.TrieCodeLeftID < unten.TrieCodeLeftID && unten.TrieCodeRightID < oben.TrieCodeRightID);
                Assert.True(Gespeichert<Kategorie>(strom.KategorieID).TrieCodeLeftID > oben.TrieCodeRightID);
                // The two categories logged under this type are Strom and E, the ones whose parent
                // was cut, listed in ID order.
                Assert.Equal(new[] { strom.KategorieID, e.KategorieID },
                    Protokoll()[LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeCategoryDeleted].OrderBy(i => i));
            }
        }

        [Fact]
        public void CategoriesOfAnotherTreeAreMappedByNameAndFixedTreeNamesRestored()
        {
            using (new TestData())
            {
                Neu<Kategorie>(k => { k.AllowIdZero = true; k.KategorieID = 0; k.BaumID = 0; k.Kategoriename = "Keine"; });
                var privat = Neu<Baum>(b => { b.BaumID = 1; b.Baumbezeichnung = "Privat"; });
                var steuer = Neu<Baum>(b => { b.BaumID = 3; b.Baumbezeichnung = "Steuer"; b.Typ = (int)CategoryTreeType.Steuer; });
                // "Auto" exists in tree 1 and in tree 2, while "Reisen" exists only in tree 2. Two
                // bookings and an appointment use tree-2 categories. Tree 3 is of the tax type and
                // holds a category whose Ident 7 matches a pattern of that type with a different
                // name.
                var auto = Neu<Kategorie>(k => { k.BaumID = 1; k.Kategoriename = "Auto"; });
                var autoFremd = Neu<Kategorie>(k => { k.BaumID = 2; k.Kategoriename = "Auto"; });
                var reisen = Neu<Kategorie>(k => { k.BaumID = 2; k.Kategoriename = "Reisen"; });
                var werbung = Neu<Kategorie>(k => { k.BaumID = 3; k.Ident = 7; k.Kategoriename = "Werbungskostn"; });
                Neu<KategorieMuster>(m => { m.Typ = (int)CategoryTreeType.Steuer; m.Ident = 7; m.Kategoriename = "Werbungskosten"; });
                var b1 = Neu<Buchung>(b => b.KategorieID1 = autoFremd.KategorieID);
                var b2 = Neu<Buchung>(b => b.KategorieID1 = reisen.KategorieID);
                var termin = Neu<Termin>(t => t.KategorieID1 = autoFremd.KategorieID);

                using (var args = NeueArgs())
                {
                    // The trees come from the default unit of work, as the tree manager hands them out.
                    Assert.Contains("3 Kategoriezuordnungen (Privat)", Ausfuehren(new DbPflegeKategorie(args, privat)));
                    // The Steuer run counts one change: the category renamed from its pattern.
                    Assert.Contains("1 Kategoriezuordnungen (Steuer)", Ausfuehren(new DbPflegeKategorie(args, steuer)));
                }

                // The Privat run changed both bookings and the appointment, which gives the count
                // of 3. A tree-2 category is replaced by the tree-1 category of the same name, or
                // by 0 when tree 1 has none, as for "Reisen".
                Assert.Equal(auto.KategorieID, Gespeichert<Buchung>(b1.BuchungID).KategorieID1);
                Assert.Equal(0, Gespeichert<Buchung>(b2.BuchungID).KategorieID1);
                Assert.Equal(auto.KategorieID, Gespeichert<Termin>(termin.TerminID).KategorieID1);
                Assert.Equal("Werbungskosten", Gespeichert<Kategorie>(werbung.KategorieID).Kategoriename);
                // Although the trees came from the default unit of work, the step leaves nothing
                // pending there; its changes go through its own unit of work.
                Assert.False(DataProviderContainer.DefaultUnitOfWork.Changed());
                var protokoll = Protokoll();
                Assert.Equal(new[] { b1.BuchungID, b2.BuchungID }, protokoll[LogDBPflegeTyp.Buchungen].OrderBy(i => i));
                Assert.Equal(new[] { termin.TerminID }, protokoll[LogDBPflegeTyp.Zahlungsverwaltung]);
                Assert.Equal(new[] { werbung.KategorieID }, protokoll[LogDBPflegeTyp.Kategorien]);
            }
        }

        [Fact]
        public void SplitBookingsAndOrdersAreRepaired()
        {
            using (new TestData())
            {
                var konto = Neu<Konto>(k => k.Kontoname = "Giro");
                var miete = Neu<Kategorie>(k => { k.KategorieID = 9; k.BaumID = 1; k.Kategoriename = "Miete"; });
                // The main booking has no account, categories 1 and 7 and the type Terminbuchung.
                // Its two parts, which do have the account, add up to 90 of its 100.
                var ohneKonto = Neu<Buchung>(b => { b.KategorieID1 = 1; b.KategorieID2 = 7; b.Betrag = 100; b.BuchungstypEnum = BuchungsTyp.Terminbuchung; });
                var teil1 = Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 60; b.SplittHauptBuchung = ohneKonto; });
                Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 30; b.SplittHauptBuchung = ohneKonto; });
                // The checks expect category 1 on a booking or appointment that has parts. This
                // booking without parts loses it, while "unmarkiert" and "terminUnmarkiert", which
                // have parts, gain it. Parts keep their own categories.
                var ohneTeile = Neu<Buchung>(b => { b.Konto = konto; b.KategorieID1 = 1; });
                var unmarkiert = Neu<Buchung>(b => { b.Konto = konto; b.KategorieID1 = miete.KategorieID; b.Betrag = 5; });
                var teil = Neu<Buchung>(b => { b.Konto = konto; b.KategorieID1 = 4; b.Betrag = 5; b.SplittHauptBuchung = unmarkiert; });
                var termin = Neu<Termin>(t => { t.KategorieID1 = 1; t.Betrag = 100; t.Empfaenger = "Vermieter"; t.KontoID = konto.KontoID; });
                // This appointment part differs from its main in recipient, account, Location and
                // LiquidActive. The checks expect it to take the main's recipient and account and
                // to have the other two cleared.
                var terminTeil = Neu<Termin>(t => { t.KategorieID1 = 5; t.Betrag = 70; t.Empfaenger = "x"; t.Location = 2; t.LiquidActive = true; t.HauptSplittTermin = termin; });
                var terminUnmarkiert = Neu<Termin>(t => t.KategorieID1 = miete.KategorieID);
                var terminTeil2 = Neu<Termin>(t => { t.KategorieID1 = 4; t.HauptSplittTermin = terminUnmarkiert; });

                using (var args = NeueArgs())
                {
                    Assert.Contains("11 Splitbuchungen/Änderungen", Ausfuehren(new DbPflegeSplitts(args)));
                }

                var uow = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefung", NotificationMethod.None);
                var haupt = uow.GetRepository<Buchung>().GetById(ohneKonto.BuchungID);
                // The main booking takes the account of its parts and keeps category 1, while its
                // second category goes to 0.
                Assert.Equal(new int?[] { konto.KontoID, 1, 0 }, new[] { haupt.KontoID, haupt.KategorieID1, haupt.KategorieID2 });
                Assert.Equal(BuchungsTyp.Konto, haupt.BuchungstypEnum);
                // 60 + 30 leaves 10 of the 100 uncovered. A new balancing part with the fixed
                // balancing purpose text makes up the 10, so the parts again sum to 100.
                Assert.Equal(100, haupt.SplittBuchungSet.Sum(b => b.Betrag));
                Assert.Equal(10, haupt.SplittBuchungSet.Single(b => b.Verwendungszweck == DalraNexKonstanten.SplitausgleichsbuchungsVwz).Betrag);
                Assert.Equal(BuchungsTyp.Konto, uow.GetRepository<Buchung>().GetById(teil1.BuchungID).BuchungstypEnum);
                Assert.Equal(0, uow.GetRepository<Buchung>().GetById(ohneTeile.BuchungID).KategorieID1);
                Assert.Equal(1, uow.GetRepository<Buchung>().GetById(unmarkiert.BuchungID).KategorieID1);
                Assert.Equal(4, uow.GetRepository<Buchung>().GetById(teil.BuchungID).KategorieID1);

                var terminHaupt = uow.GetRepository<Termin>().GetById(termin.TerminID);
                // The appointment works the same way: 100 − 70 = 30, so the balancing part carries
                // 30, category 0 and the main's recipient.
                var ausgleich = terminHaupt.SplittTerminSet.Single(t => t.TerminID != terminTeil.TerminID);
                Assert.Equal(new object[] { 30m, DalraNexKonstanten.SplitausgleichsbuchungsVwz, 0, "Vermieter" },
                    new object[] { ausgleich.Betrag, ausgleich.Verwendungszweck, ausgleich.KategorieID1, ausgleich.Empfaenger });
                var teilTermin = uow.GetRepository<Termin>().GetById(terminTeil.TerminID);
                Assert.Equal(new object[] { "Vermieter", konto.KontoID, null, null, 5 },
                    new object[] { teilTermin.Empfaenger, teilTermin.KontoID, teilTermin.Location, teilTermin.LiquidActive, teilTermin.KategorieID1 });
                Assert.Equal(1, uow.GetRepository<Termin>().GetById(terminUnmarkiert.TerminID).KategorieID1);
                Assert.Equal(4, uow.GetRepository<Termin>().GetById(terminTeil2.TerminID).KategorieID1);
                var protokoll = Protokoll();
                Assert.Contains(unmarkiert.BuchungID, protokoll[LogDBPflegeTyp.Buchung]);
                Assert.Contains(terminUnmarkiert.TerminID, protokoll[LogDBPflegeTyp.Termin]);
            }
        }

        [Fact]
        public void OrphanBookingsGoBalancesAreRecalculatedAndSplitPartsGetHomeAmounts()
        {
            using (new TestData())
            {
                // The account states a balance of 5 that its bookings do not give. A booking of 99
                // has no account, and neither does a depot booking of 7. Of the two Terminbuchung
                // bookings, only the one of 50 has an outbox entry.
                var konto = Neu<Konto>(k => { k.Kontoname = "Giro"; k.Kontostand = 5; });
                Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 10; });
                var ohneKonto = Neu<Buchung>(b => b.Betrag = 99);
                var depot = Neu<Buchung>(b => { b.Betrag = 7; b.BuchungstypEnum = BuchungsTyp.Depotbuchung; });
                var ohneKorb = Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 40; b.BuchungstypEnum = BuchungsTyp.Terminbuchung; });
                var mitKorb = Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 50; b.BuchungstypEnum = BuchungsTyp.Terminbuchung; });
                Neu<Ausgangskorb>(a => a.BuchungID = mitKorb.BuchungID);
                var haupt = Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 30; });
                // The split part has 30 at rate 2, which the checks expect to become 30 / 2 = 15
                // in home currency.
                var teil = Neu<Buchung>(b => { b.Konto = konto; b.Betrag = 30; b.Kurs = 2; b.SplittHauptBuchung = haupt; });

                using (var args = NeueArgs())
                {
                    var log = Ausfuehren(new DbPflegeKonten(args));
                    Assert.Contains("1 Fehlerhafte Terminbuchungen", log);
                    Assert.Contains("2 Kontenzuordnungen/Kontostände", log);
                }

                // A booking without an account is deleted unless it is a depot booking. A
                // Terminbuchung without an outbox entry is deleted, while the one with an entry
                // stays.
                Assert.Null(Gespeichert<Buchung>(ohneKonto.BuchungID));
                Assert.Null(Gespeichert<Buchung>(ohneKorb.BuchungID));
                Assert.NotNull(Gespeichert<Buchung>(depot.BuchungID));
                Assert.NotNull(Gespeichert<Buchung>(mitKorb.BuchungID));
                // The balance is recalculated from the bookings to 40, replacing the stored 5.
                Assert.Equal(40, Gespeichert<Konto>(konto.KontoID).Kontostand);
                Assert.Equal(15, Gespeichert<Buchung>(teil.BuchungID).BetragHauswaehrung);
                var protokoll = Protokoll();
                // Both deleted bookings are logged, and the account's ID is logged as updated.
                Assert.Equal(new[] { ohneKonto.BuchungID, ohneKorb.BuchungID },
                    protokoll[LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBookingDeleted].OrderBy(i => i));
                Assert.Equal(new[] { konto.KontoID }, protokoll[LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBookingUpdated]);
            }
        }

        /// <summary>
        /// Records each call in order, so the test can check that the cache step stops, resets and
        /// starts the depot cache in that sequence.
        /// </summary>
        private class Caches : IDepotBuchungenCache
        {
            public string Aufrufe = "";

            public void Reset() => Aufrufe += "Reset;";

            public void Start() => Aufrufe += "Start;";

            public void Stop() => Aufrufe += "Stop;";
        }

        /// <summary>The program's rules module: it counts the system rules it checks with the step's args.</summary>
        private class Regeln : IRuleManager
        {
            /// <summary>
            /// Holds the args last passed in, so the test can check that the step hands over its
            /// own args.
            /// </summary>
            public DbPflegeArgs Geprueft;

            public void CheckSystemRules(DbPflegeArgs args, out int count)
            {
                Geprueft = args;
                // The step writes this count into its log as "3 Regeln wurden geprüft".
                count = 3;
            }
        }

        [Fact]
        public void RulesAreCountedByTheRulesModuleAndCachesAreReset()
        {
            var regeln = new Regeln();
            // The rules module is registered through the TestData container callback, so the step
            // resolves this instance.
            using (var data = new TestData(c => c.RegisterInstance<IRuleManager>(regeln)))
            {
                using (var args = NeueArgs())
                {
                    Assert.Contains("3 Regeln wurden geprüft", Ausfuehren(new DbPflegeRegeln(args)));
                    Assert.Same(args, regeln.Geprueft);
                }

                var caches = new Caches();
                // Registered before the cache step runs, so the step gets this instance.
                data.Container.RegisterInstance<IDepotBuchungenCache>(caches);
                var prognose = new System.Collections.Generic.List<PrognoseBuchungType>();
                // Collects every forecast type the forecast cache announces; the step is expected
                // to announce at least the budget forecast.
                PrognoseDataChanged handler = (s, t) => prognose.Add(t);
                DataProviderContainer.Resolve<IPrognoseCache>().PrognoseDataChanged += handler;
                using (var args = NeueArgs())
                {
                    Assert.Contains("Caches für Depot und Prognose wurden zurückgesetzt", Ausfuehren(new DbPflegeCache(args)));
                }
                Assert.Equal("Stop;Reset;Start;", caches.Aufrufe);
                Assert.Contains(PrognoseBuchungType.BudgetPrognose, prognose);
                // Keeps the handler reachable until after the checks.
                GC.KeepAlive(handler);
            }
        }

        [Fact]
        public void BuiltInDocumentTypesAndKeywordsAreRestoredAndUnfiledDocumentsFiled()
        {
            using (new TestData())
            {
                // The document type with SysID 1 exists with its own name and flags, while SysID 2
                // is missing. The folders form a root spanning 1–6 that is its own parent and
                // holds "Dokumente" (2–3) and "Briefe" (4–5). One document is filed and one is
                // not.
                Neu<DokumentArt>(a => { a.SysID = 1; a.Name = "Auszüge"; a.SysFlags = 11; });
                var ablage = Neu<DokumentOrdner>(o => { o.Name = "Ablage"; o.LeftID = 1; o.RightID = 6; });
                // The root's parent is its own ID, which exists only once Neu has returned.
                ablage.ParentFolder = ablage.DokumentOrdnerID;
                var ordner = Neu<DokumentOrdner>(o => { o.Name = "Dokumente"; o.ParentFolder = ablage.DokumentOrdnerID; o.LeftID = 2; o.RightID = 3; });
                var briefe = Neu<DokumentOrdner>(o => { o.Name = "Briefe"; o.ParentFolder = ablage.DokumentOrdnerID; o.LeftID = 4; o.RightID = 5; });
                var abgelegt = Neu<Dokument>(d => { });
                Neu<DokumentInOrdner>(d => { d.Dokument = abgelegt; d.DokumentOrdner = ordner; });
                var dokument = Neu<Dokument>(d => { });

                using (var args = NeueArgs())
                {
                    Assert.Contains("10 Dokumentprüfung", Ausfuehren(new DbPflegeDokumente(args)));
                }

                var uow = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefung", NotificationMethod.None);
                // The existing type keeps its name, and the missing SysID 2 is created as
                // "SEPA-Mandat" with flags 19.
                Assert.Equal("Auszüge", uow.GetRepository<DokumentArt>().Single(a => a.SysID == 1).Name);
                var mandat = uow.GetRepository<DokumentArt>().Single(a => a.SysID == 2);
                Assert.Equal(new[] { "SEPA-Mandat", "19" }, new[] { mandat.Name, mandat.SysFlags.ToString() });
                var keywords = uow.GetRepository<Keyword>().ToDictionary(k => k.SysID);
                Assert.Equal(2, keywords[4].Datentyp);
                // Each link is shown as type SysID, a dash and keyword SysID. The expected set
                // therefore reads: type 1 has keywords 1 and 2, and type 2 has keywords 3 and 4.
                Assert.Equal(new[] { "1-1", "1-2", "2-3", "2-4" }, uow.GetRepository<KeywordDokumentArt>()
                    .Select(z => uow.GetRepository<DokumentArt>().GetById(z.DokumentArtID).SysID + "-" + uow.GetRepository<Keyword>().GetById(z.KeywordID).SysID)
                    .OrderBy(s => s));
                var neu = uow.GetRepository<DokumentOrdner>().Single(o => o.Name == "Dokumente ohne Zuordnung");
                // The new folder goes inside "Dokumente"; the root and the later sibling make room for it.
                var bereiche = new[] { neu, ordner, briefe, ablage }.Select(o => uow.GetRepository<DokumentOrdner>().GetById(o.DokumentOrdnerID)).Select(o => o.LeftID + "-" + o.RightID);
                Assert.Equal(ordner.DokumentOrdnerID, neu.ParentFolder);
                // Inserting a leaf inside "Dokumente" (2–3) gives it 3–4 and shifts every bound
                // from 3 upward by two. "Dokumente" then ends at 5, "Briefe" moves to 6–7 and the
                // root ends at 8.
                Assert.Equal(new[] { "3-4", "2-5", "6-7", "1-8" }, bereiche);
                // The document that had no folder ends up in the new folder.
                Assert.Equal(neu.DokumentOrdnerID, uow.GetRepository<Dokument>().GetById(dokument.DokumentID).DokumentInOrdners.Single().DokumentOrdnerID);
                var protokoll = Protokoll();
                Assert.Equal(new[] { mandat.DokumentArtID }, protokoll[LogDBPflegeTyp.DokumentArtErstellt]);
                // Four keywords and four links are created, matching the four pairs above, next to
                // the one created type.
                Assert.Equal(4, protokoll[LogDBPflegeTyp.DokumentKeywordErstellt].Count());
                Assert.Equal(4, protokoll[LogDBPflegeTyp.DokumentKeywordZuordnungErstellt].Count());
            }
        }

        [Fact]
        public void TransferLinksAreMadeToAgree()
        {
            using (new TestData())
            {
                // a points to b1, but b1 does not point back. c points to a missing booking, 999.
                // d and e point to each other, but e's counter account 5 is not d's account 1. f
                // points to e, which is already paired with d.
                var a = Neu<Buchung>(b => { b.KontoID = 1; b.GegenkontoID = 2; });
                var b1 = Neu<Buchung>(b => { b.KontoID = 2; b.GegenkontoID = 1; });
                a.GegenBuchungID = b1.BuchungID;
                var c = Neu<Buchung>(b => { b.KontoID = 1; b.GegenBuchungID = 999; });
                var d = Neu<Buchung>(b => { b.KontoID = 1; b.GegenkontoID = 2; });
                var e = Neu<Buchung>(b => { b.KontoID = 2; b.GegenkontoID = 5; b.GegenBuchungID = d.BuchungID; });
                d.GegenBuchungID = e.BuchungID;
                var f = Neu<Buchung>(b => { b.KontoID = 1; b.GegenBuchungID = e.BuchungID; });

                using (var args = NeueArgs())
                {
                    Assert.Contains("4 Umbuchungen", Ausfuehren(new DbPflegeUmbuchungen(args)));
                }

                // Each fault is fixed once, which gives the four changes and the four log entries.
                // b1 gets the link back, c and f lose theirs, and e's counter account becomes d's
                // account 1.
                Assert.Equal(a.BuchungID, Gespeichert<Buchung>(b1.BuchungID).GegenBuchungID);
                Assert.Null(Gespeichert<Buchung>(c.BuchungID).GegenBuchungID);
                Assert.Equal(1, Gespeichert<Buchung>(e.BuchungID).GegenkontoID);
                Assert.Null(Gespeichert<Buchung>(f.BuchungID).GegenBuchungID);
                Assert.Equal(4, Protokoll()[LogDBPflegeTyp.Umbuchung].Count());
            }
        }

        [Fact]
        public void BudgetRowsWithoutReferenceAreDeleted()
        {
            using (new TestData())
            {
                // The rows are a detail without a budget, an allocation with nothing set, an
                // allocation with only a category, a budget without details, and a budget with one
                // detail.
                var detail = Neu<BudgetDetail>(d => { });
                var zuordnung = Neu<BudgetZuordnung>(z => { });
                var halb = Neu<BudgetZuordnung>(z => z.KategorieID = 4);
                var leer = Neu<Budget>(b => { });
                var budget = Neu<Budget>(b => { });
                Neu<BudgetDetail>(d => d.BudgetID = budget.BudgetID);

                using (var args = NeueArgs())
                {
                    // The three deleted rows are the detail, the empty allocation and the budget
                    // without details. Only the budget deletion is logged under the budget type.
                    Assert.Contains("3 Datenbanksätze ohne Bezug gelöscht", Ausfuehren(new DbPflegeLeichen(args)));
                }

                Assert.Null(Gespeichert<BudgetDetail>(detail.BudgetDetailID));
                Assert.Null(Gespeichert<BudgetZuordnung>(zuordnung.BudgetZuordnungID));
                // A category alone is enough for an allocation to stay.
                Assert.NotNull(Gespeichert<BudgetZuordnung>(halb.BudgetZuordnungID));
                Assert.Null(Gespeichert<Budget>(leer.BudgetID));
                Assert.NotNull(Gespeichert<Budget>(budget.BudgetID));
                Assert.Equal(new[] { leer.BudgetID }, Protokoll()[LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeBudgetDeleted]);
            }
        }

        [Fact]
        public void BookingsOfSecuritiesDepotsAreDeleted()
        {
            using (new TestData())
            {
                // Only the booking on the Wertpapier-type account is deleted; the booking on the
                // account with type 101 stays.
                var depot = Neu<Konto>(k => k.KontotypID = Kontotyp.Wertpapier);
                var giro = Neu<Konto>(k => k.KontotypID = 101);
                var depotBuchung = Neu<Buchung>(b => b.Konto = depot);
                var giroBuchung = Neu<Buchung>(b => b.Konto = giro);

                using (var args = NeueArgs())
                {
                    Assert.Contains("1 Depotbuchungen", Ausfuehren(new DbPflegeDepotBuchungen(args)));
                }

                Assert.Null(Gespeichert<Buchung>(depotBuchung.BuchungID));
                Assert.NotNull(Gespeichert<Buchung>(giroBuchung.BuchungID));
            }
        }
    }
}
