using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A scheduled payment or standing order.</summary>
    public class Termin : PocoBase
    {
        private const int EmpfaengerLaenge = 100;

        private Termin _hauptSplittTermin;
        private readonly Kategorie[] _kategorien = new Kategorie[5];

        public int TerminID { get; set; }

        public int? KontoID { get; set; }

        public decimal? Betrag { get; set; }

        public string Verwendungszweck { get; set; }

        public int? EmpfAdresseID { get; set; }

        public string Empfaenger { get; set; }

        public string EmpfKontonummer { get; set; }

        public string EmpfBLZ { get; set; }

        public int? Location { get; set; }

        public int? Type { get; set; }

        public bool? LiquidActive { get; set; }

        public byte[] SSMA_TimeStamp { get; set; }

        public int? KategorieID1 { get; set; }

        public int? KategorieID2 { get; set; }

        public int? KategorieID3 { get; set; }

        public int? KategorieID4 { get; set; }

        public int? KategorieID5 { get; set; }

        /// <summary>The TerminID of the split main order of a split part, else null.</summary>
        public int? SplittID { get; set; }

        public Adresse Adresse => GetEntity<Adresse>(EmpfAdresseID);

        public Kategorie Kategorie1 { get => GetKategorie(0, KategorieID1); set => KategorieID1 = SetKategorie(0, value); }

        public Kategorie Kategorie2 { get => GetKategorie(1, KategorieID2); set => KategorieID2 = SetKategorie(1, value); }

        public Kategorie Kategorie3 { get => GetKategorie(2, KategorieID3); set => KategorieID3 = SetKategorie(2, value); }

        public Kategorie Kategorie4 { get => GetKategorie(3, KategorieID4); set => KategorieID4 = SetKategorie(3, value); }

        public Kategorie Kategorie5 { get => GetKategorie(4, KategorieID5); set => KategorieID5 = SetKategorie(4, value); }

        public string Kategorie1Name => Kategorie1?.Kategoriename ?? "Keine";

        public string Kategorie2Name => Kategorie2?.Kategoriename ?? "Keine";

        public string Kategorie3Name => Kategorie3?.Kategoriename ?? "Keine";

        public string Kategorie4Name => Kategorie4?.Kategoriename ?? "Keine";

        public string Kategorie5Name => Kategorie5?.Kategoriename ?? "Keine";

        /// <summary>The split main order of a split part; setting it makes this order its part.</summary>
        public Termin HauptSplittTermin
        {
            get => GetEntity(SplittID, _hauptSplittTermin);
            set
            {
                _hauptSplittTermin = value;
                SplittID = value?.TerminID;
            }
        }

        /// <summary>The split parts of a split main order.</summary>
        public ICollection<Termin> SplittTerminSet => GetSet<Termin>(t => t.SplittID == TerminID);

        public Termin HauptSplit => HauptSplittTermin;

        public IEnumerable<Termin> SplitSet => SplittTerminSet;

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Termin>().GetAll();
        }

        /// <summary>Copies all column values, the key and the time stamp too, onto the target.</summary>
        public void CopyTo(Termin target)
        {
            var info = EntityTypeInfo.Get(typeof(Termin));
            info.WriteValues(target, info.ReadValues(this));
        }

        /// <summary>Sets the payee, cut to the column's length.</summary>
        public void SetEmpfaengerSafe(string empfaenger)
        {
            Empfaenger = empfaenger != null && empfaenger.Length > EmpfaengerLaenge ? empfaenger.Substring(0, EmpfaengerLaenge) : empfaenger;
        }

        private Kategorie GetKategorie(int slot, int? id)
        {
            return GetEntity(id, _kategorien[slot]?.KategorieID == id ? _kategorien[slot] : null);
        }

        private int? SetKategorie(int slot, Kategorie kategorie)
        {
            _kategorien[slot] = kategorie;
            return kategorie?.KategorieID;
        }
    }
}
