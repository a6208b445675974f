using System;
using System.IO;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.PocoEntities;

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
            Console.WriteLine("Gespeicherte Zeilen: " + uow.Save());

            DalraNexStart.Open(dataFile);
            foreach (var konto in DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>())
            {
                Console.WriteLine($"{konto.Kontoname}: {konto.BuchungKontoIDSet.Count} Buchungen, Summe {konto.BuchungKontoIDSet.Sum(b => b.Betrag)}");
            }
            DalraNexStart.Close();
        }
    }
}
