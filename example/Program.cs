/*
 * Runs the services end to end against a new data file in the temp folder. It writes an account
 * with three bookings and a second currency, saves them, reopens the file and prints what it reads
 * back. It then writes a rates file, fetches the rates into the currency cache and converts a
 * dollar amount. Last, it prints the forecast and the info centre messages served by a news server
 * run under mono, and closes the file. Because Open replaces the container, each step takes
 * DefaultUnitOfWork afresh after an Open.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.Infocenter;
using Rendazo.DalraNex.Services.NewsCenter;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.DalraNex.Services.WaehrungsHelper;

namespace Rendazo.DalraNex.Services.Example
{
    /// <summary>Opens a data file through the start, writes a few rows and prints what it reads back.</summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var folder = Path.Combine(Path.GetTempPath(), "dalranex-example");
            Directory.CreateDirectory(folder);
            var dataFile = Path.Combine(folder, "Beispiel.xml");
            // The folder is created first because File.Delete throws when the directory is missing
            // but not when only the file is, so each run starts from an empty file.
            File.Delete(dataFile);

            // The file was just deleted, so Open creates it with its default rows.
            DalraNexStart.Open(dataFile);
            var uow = DataProviderContainer.DefaultUnitOfWork;
            var giro = uow.CreateObject<Konto>();
            giro.Kontoname = "Girokonto";
            giro.KontoAktiv = true;
            // the account type and the home currency are rows of every new data file
            giro.Kontotyp = uow.GetRepository<Kontotyp>().GetById(101);
            // Single throws unless exactly one currency is the home currency; the USD row added
            // below has HausWaehrung false, so this lookup still works afterwards.
            giro.Waehrung = uow.GetRepository<Waehrung>().Single(w => w.HausWaehrung == true);
            uow.GetRepository<Konto>().Add(giro);
            // The account is in the home currency, so Betrag and BetragHauswaehrung carry the same
            // value.
            uow.GetRepository<Buchung>().Add(new Buchung { Konto = giro, Betrag = 1250.00m, BetragHauswaehrung = 1250.00m, Valuta = DateTime.Today.AddDays(-3) });
            uow.GetRepository<Buchung>().Add(new Buchung { Konto = giro, Betrag = -89.90m, BetragHauswaehrung = -89.90m, Valuta = DateTime.Today.AddDays(-1) });
            uow.GetRepository<Buchung>().Add(new Buchung { Konto = giro, Betrag = -40.00m, BetragHauswaehrung = -40.00m, Valuta = DateTime.Today, Buchungstyp = 2, Verwendungszweck = "Lastschrift" });
            uow.GetRepository<Waehrung>().Add(new Waehrung { Kuerzel = "USD", Symbol = "$", Faktor = 100, HausWaehrung = false });
            // The value Save returns is printed as it comes.
            Console.WriteLine("Gespeicherte Zeilen: " + uow.Save());

            // Open first closes the file and disposes the container, so the loop below reads the
            // saved rows back from the file rather than the objects created above.
            DalraNexStart.Open(dataFile);
            foreach (var konto in DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>())
            {
                // With the three bookings above this prints 3 Buchungen and Summe 1120.10, from
                // 1250.00 - 89.90 - 40.00.
                Console.WriteLine($"{konto.Kontoname} ({konto.Kontotyp.Bezeichnung}, {konto.Waehrung.Kuerzel}): {konto.BuchungKontoIDSet.Count} Buchungen, Summe {konto.BuchungKontoIDSet.Sum(b => b.Betrag)}");
            }

            // Exchange rates: the banking stand-in reads them from a rates file (units per 1 EUR).
            LetsTradeApp.Instance.Kursdatei = Path.Combine(folder, "Kurse.csv");
            // A header line and two USD rates dated two days and one day before today.
            File.WriteAllLines(LetsTradeApp.Instance.Kursdatei, new[]
            {
                "Basis;EUR", $"{DateTime.Today.AddDays(-2):yyyy-MM-dd};USD;1.0850", $"{DateTime.Today.AddDays(-1):yyyy-MM-dd};USD;1.0920"
            });
            // The cast throws if the registered cache is not a WaehrungsCache; Open registers
            // exactly that class.
            var waehrungen = (WaehrungsCache)DataProviderContainer.Resolve<IWaehrungsCache>();
            waehrungen.AktualisiereWaehrungen(false, out _, out var anzahlKurse);
            // The fetched rates are saved through the current unit of work.
            DataProviderContainer.DefaultUnitOfWork.Save();
            Console.WriteLine($"Kurse geholt: {anzahlKurse}");
            // The amount is written with a comma decimal and the symbol after it; at yesterday's
            // rate of 1.0920 dollars per euro, 109.20 dollars come to 100.00 euro.
            var betrag = new Money("109,20 $");
            Console.WriteLine($"{betrag.Format()} = {betrag.Convert("EUR", DateTime.Today).Format()}");
            Prognose();
            Infocenter(folder);
            // Close stops the depot booking thread and disposes the container.
            DalraNexStart.Close();
        }

        /// <summary>The forecast of the accounts: current balance and expected bookings, with their sum rows.</summary>
        private static void Prognose()
        {
            // Cast throws if a Konto does not implement IPrognoseKonto; the list is built before
            // the query runs.
            var konten = DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>().Cast<IPrognoseKonto>().ToList();
            var zeilen = DataProviderContainer.Resolve<IPrognoseCache>().GetPrognose(new PrognoseParameter
            {
                Konten = konten,
                EndDate = DateTime.Today.AddMonths(1),
                AllowCreateParents = true,
                PrognoseBuchungTypes = new[] { PrognoseBuchungType.KontostandVergangenheit, PrognoseBuchungType.Erwartet }
            }).ToList();
            foreach (var zeile in zeilen)
            {
                // Rows with ParentID 0 are top-level rows; the others are indented by two spaces
                // under them.
                Console.WriteLine($"Prognose {(zeile.ParentID == 0 ? "" : "  ")}{zeile.AuswertungBuchung.Verwendungszweck}: {zeile.BetragHauswaehrung}");
            }
        }

        /// <summary>Starts the news service stand-in with a messages file, refreshes the info centre and prints its messages.</summary>
        private static void Infocenter(string folder)
        {
            var messages = Path.Combine(folder, "Nachrichten.xml");
            File.WriteAllText(messages, "<Nachrichten><Status Produkt=\"DalraNex\">" + InfocenterStatus.Working + "</Status>"
                + "<Nachricht ID=\"" + Guid.NewGuid() + "\" Prioritaet=\"1\">Willkommen bei %Produkt%</Nachricht></Nachrichten>");
            // This must run before Query creates the WCF client below.
            HandContractToMonoWcf();
            // The port and the messages file are passed as arguments; the working directory is set
            // to this program's folder so that NewsServer.exe is found there.
            var server = Process.Start(new ProcessStartInfo("mono", "NewsServer.exe 18731 \"" + messages + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // ReadLine blocks until the server writes its first line, so Query is not sent before
            // the server has answered.
            Console.WriteLine("Nachrichtendienst: " + server.StandardOutput.ReadLine());
            var result = new InfocenterManager().Query(false, null, true, null, null);
            // The server is stopped only after Query returns: its input is closed, then
            // WaitForExit waits for it to end.
            server.StandardInput.Close();
            server.WaitForExit();
            Console.WriteLine("Neue Nachrichten: " + result.NewOne);
            foreach (var info in DataProviderContainer.DefaultUnitOfWork.GetRepository<Info>())
            {
                Console.WriteLine($"  [{info.Priority}] {info.MessageText}");
            }
        }

        /// <summary>
        /// Mono's WCF finds the configured contract by scanning the types of every loaded assembly, which fails on
        /// those holding WPF types (Mono has no PresentationFramework); it is handed the contract in its cache.
        /// </summary>
        private static void HandContractToMonoWcf()
        {
            // On frameworks other than Mono this type is absent, GetType returns null, and the
            // method does nothing.
            Type configUtil = typeof(System.ServiceModel.ChannelFactory).Assembly.GetType("System.ServiceModel.Configuration.ConfigUtil");
            // A missing field, or a value that is not an IList, also leaves cache null, and
            // nothing is added.
            var cache = configUtil?.GetField("cached_named_config_types", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null) as IList;
            if (cache != null)
            {
                Type named = configUtil.Assembly.GetType("System.ServiceModel.Configuration.NamedConfigType");
                // The true argument lets Activator use a non-public constructor.
                object entry = Activator.CreateInstance(named, true);
                // The enum is parsed against the property's own type, so it is never named in this
                // code.
                named.GetProperty("Category").SetValue(entry, Enum.Parse(named.GetProperty("Category").PropertyType, "Contract"));
                named.GetProperty("Name").SetValue(entry, "NewsCenter.NachrichtenSoap");
                named.GetProperty("Type").SetValue(entry, typeof(NachrichtenSoap));
                cache.Add(entry);
            }
        }
    }
}
