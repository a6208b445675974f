using System;
using System.IO;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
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
            File.Delete(dataFile);

            DalraNexStart.Open(dataFile);
            var uow = DataProviderContainer.DefaultUnitOfWork;
            var giro = uow.CreateObject<Konto>();
            giro.Kontoname = "Girokonto";
            uow.GetRepository<Konto>().Add(giro);
            uow.GetRepository<Buchung>().Add(new Buchung { Konto = giro, Betrag = 1250.00m });
            uow.GetRepository<Buchung>().Add(new Buchung { Konto = giro, Betrag = -89.90m });
            uow.GetRepository<Waehrung>().Add(new Waehrung { Kuerzel = "EUR", Symbol = "€", Faktor = 100, HausWaehrung = true });
            uow.GetRepository<Waehrung>().Add(new Waehrung { Kuerzel = "USD", Symbol = "$", Faktor = 100, HausWaehrung = false });
            Console.WriteLine("Gespeicherte Zeilen: " + uow.Save());

            DalraNexStart.Open(dataFile);
            foreach (var konto in DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>())
            {
                Console.WriteLine($"{konto.Kontoname}: {konto.BuchungKontoIDSet.Count} Buchungen, Summe {konto.BuchungKontoIDSet.Sum(b => b.Betrag)}");
            }

            // Exchange rates: the banking stand-in reads them from a rates file (units per 1 EUR).
            LetsTradeApp.Instance.Kursdatei = Path.Combine(folder, "Kurse.csv");
            File.WriteAllLines(LetsTradeApp.Instance.Kursdatei, new[]
            {
                "Basis;EUR", $"{DateTime.Today.AddDays(-2):yyyy-MM-dd};USD;1.0850", $"{DateTime.Today.AddDays(-1):yyyy-MM-dd};USD;1.0920"
            });
            var waehrungen = (WaehrungsCache)DataProviderContainer.Resolve<IWaehrungsCache>();
            waehrungen.AktualisiereWaehrungen(false, out _, out var anzahlKurse);
            DataProviderContainer.DefaultUnitOfWork.Save();
            Console.WriteLine($"Kurse geholt: {anzahlKurse}");
            var betrag = new Money("109,20 $");
            Console.WriteLine($"{betrag.Format()} = {betrag.Convert("EUR", DateTime.Today).Format()}");
            DalraNexStart.Close();
        }
    }
}
