/*
 * A bank account row; its AdresseID ties it to the Adresse whose BankverbindungSet gathers it.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A bank account of an address.</summary>
    public class Bankverbindung : PocoBase
    {
        public int BankverbindungID { get; set; }

        /// <summary>
        /// Null leaves the account out of every address's set.
        /// </summary>
        public int? AdresseID { get; set; }

        public bool? AlsEmpfaengerVerwenden { get; set; }
    }
}
