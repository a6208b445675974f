/*
 * Holds an address row. Its bank accounts are found by matching AdresseID, and
 * PreloadDataAndAllNavigationSets asks the unit of work's repository for all addresses.
 */
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An address; SpeichernUnter is its display name.</summary>
    public class Adresse : PocoBase
    {
        public int AdresseID { get; set; }

        public string SpeichernUnter { get; set; }

        public bool? AlsEmpfaengerVerwenden { get; set; }

        /// <summary>
        /// A bank account whose AdresseID is null never matches, so it is in no address's set.
        /// </summary>
        public IEnumerable<Bankverbindung> BankverbindungSet => GetSet<Bankverbindung>(b => b.AdresseID == AdresseID);

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            // The returned rows are not kept here.
            uow.GetRepository<Adresse>().GetAll();
        }
    }
}
