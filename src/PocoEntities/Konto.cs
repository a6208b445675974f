using System.Collections.Generic;
using LT5Banking.Interface;
using LT5Common;
using Rendazo.Banking.Adapter.Interfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase, IBankAccount
    {
        private Kontotyp _kontotyp;
        private Bank _bank;
        private Waehrung _waehrung;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public string BLZ { get; set; }

        public string BIC { get; set; }

        public int KontotypID { get; set; }

        public int? BankID { get; set; }

        public int? WaehrungID { get; set; }

        /// <summary>The TAN medium of the account's bank access.</summary>
        public string TANMedium { get; set; }

        public string HBCIVersion { get; set; }

        public bool KontotickerAktivAsBool { get; set; }

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);

        public Kontotyp Kontotyp
        {
            get => GetEntity(KontotypID, _kontotyp);
            set
            {
                _kontotyp = value;
                KontotypID = value?.KontotypID ?? 0;
            }
        }

        public Bank Bank
        {
            get => GetEntity(BankID, _bank);
            set
            {
                _bank = value;
                BankID = value?.BankID;
            }
        }

        public Waehrung Waehrung
        {
            get => GetEntity(WaehrungID, _waehrung);
            set
            {
                _waehrung = value;
                WaehrungID = value?.WaehrungID;
            }
        }

        /// <summary>The bank code, or "" when there is none.</summary>
        public string GetBlzSafe()
        {
            return BLZ ?? string.Empty;
        }

        /// <summary>The banking engine's contact of the account's bank, or null for an account without online access.</summary>
        public LtContact GetLtContact()
        {
            return LtContacts.Find(BLZ);
        }

        /// <summary>How the account is reached; offline without a bank contact.</summary>
        public LtAccessType GetLtAccessType()
        {
            LtContact contact = GetLtContact();
            return contact == null ? LtAccessType.Offline : new LtAccessType(contact.AccessTypeName, contact.AccessTypeCode);
        }
    }
}
