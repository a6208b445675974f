using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Buchung : PocoBase, IAuswertungBuchung, ISplitablePoco
    {
        /// <summary>The id of the split category: a main row of a split booking carries it.</summary>
        public const int SplitKategorieID = 1;

        private Konto _konto;
        private Konto _gegenKonto;
        private Adresse _adresse;
        private Termin _termin;
        private Buchung _hauptSplit;
        private readonly Kategorie[] _kategorien = new Kategorie[5];
        private DateTime? _auswertungsdatum;

        public int BuchungID { get; set; }

        public int? KontoID { get; set; }

        public decimal? Betrag { get; set; }

        /// <summary>The kind of row: 0 booked, 1 outbox order, 2 expected, 3 future, 4 scheduled (vorgemerkt).</summary>
        public int Buchungstyp { get; set; }

        public int? Art { get; set; }

        public DateTime Valuta { get; set; }

        public DateTime Buchungsdatum { get; set; }

        /// <summary>The date the booking is evaluated at; the Valuta unless set.</summary>
        public DateTime Auswertungsdatum
        {
            get => _auswertungsdatum ?? Valuta;
            set => _auswertungsdatum = value;
        }

        public decimal BetragHauswaehrung { get; set; }

        /// <summary>Foreign units per home unit; null or 0 for the home currency.</summary>
        public decimal? Kurs { get; set; }

        public decimal? MWSTSatz { get; set; }

        public decimal? NettoHauswaehrung { get; set; }

        public decimal? MWSTHauswaehrung { get; set; }

        public string Verwendungszweck { get; set; }

        public string Empfaenger { get; set; }

        public string EmpfBLZ { get; set; }

        public string EmpfKontonummer { get; set; }

        public string Notiz { get; set; }

        public string Vorgang { get; set; }

        public bool? Legitimiert { get; set; }

        public bool? Gelesen { get; set; }

        public int SteuerRelevanz { get; set; }

        public int? GegenkontoID { get; set; }

        public int? GegenBuchungID { get; set; }

        /// <summary>The BuchungID of the main row of a split part, otherwise null.</summary>
        public int? SplittID { get; set; }

        public int? AdresseID { get; set; }

        public int? TerminID { get; set; }

        public int? KategorieID1 { get; set; }

        public int? KategorieID2 { get; set; }

        public int? KategorieID3 { get; set; }

        public int? KategorieID4 { get; set; }

        public int? KategorieID5 { get; set; }

        [NotMapped]
        public BuchungsTyp BuchungstypEnum
        {
            get => (BuchungsTyp)Buchungstyp;
            set => Buchungstyp = (int)value;
        }

        [NotMapped]
        public Buchungsart ArtEnum
        {
            get => (Buchungsart)Art.GetValueOrDefault();
            set => Art = (int)value;
        }

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            set
            {
                _konto = value;
                KontoID = value?.KontoID;
            }
        }

        public Konto GegenKonto
        {
            get => GetEntity(GegenkontoID, _gegenKonto);
            set
            {
                _gegenKonto = value;
                GegenkontoID = value?.KontoID;
            }
        }

        public Adresse Adresse
        {
            get => GetEntity(AdresseID, _adresse);
            set
            {
                _adresse = value;
                AdresseID = value?.AdresseID;
            }
        }

        /// <summary>The order the row came from, or null.</summary>
        public Termin Termin
        {
            get => GetEntity(TerminID, _termin);
            set
            {
                _termin = value;
                TerminID = value?.TerminID;
            }
        }

        public Kategorie Kategorie1
        {
            get => GetEntity(KategorieID1, _kategorien[0]);
            set => KategorieID1 = SetKategorie(0, value);
        }

        public Kategorie Kategorie2
        {
            get => GetEntity(KategorieID2, _kategorien[1]);
            set => KategorieID2 = SetKategorie(1, value);
        }

        public Kategorie Kategorie3
        {
            get => GetEntity(KategorieID3, _kategorien[2]);
            set => KategorieID3 = SetKategorie(2, value);
        }

        public Kategorie Kategorie4
        {
            get => GetEntity(KategorieID4, _kategorien[3]);
            set => KategorieID4 = SetKategorie(3, value);
        }

        public Kategorie Kategorie5
        {
            get => GetEntity(KategorieID5, _kategorien[4]);
            set => KategorieID5 = SetKategorie(4, value);
        }

        /// <summary>The parts of this split main row.</summary>
        public IList<Buchung> SplittBuchungSet => GetSet<Buchung>(b => b.SplittID == BuchungID);

        /// <summary>The outbox entries of this booking.</summary>
        public IList<Ausgangskorb> AusgangskorbSet => GetSet<Ausgangskorb>(a => a.BuchungID == BuchungID);

        ISplitablePoco ISplitablePoco.HauptSplit
        {
            get => GetEntity(SplittID, _hauptSplit);
            set
            {
                _hauptSplit = (Buchung)value;
                SplittID = _hauptSplit?.BuchungID;
            }
        }

        IEnumerable<ISplitablePoco> ISplitablePoco.SplitSet => SplittBuchungSet;

        public bool IsSplitKategorie => KategorieID1 == SplitKategorieID;

        public bool IsUmbuchung => GegenkontoID.HasValue;

        public string Kontoname => Konto?.Kontoname;

        public string Kategoriename => Kategorie1?.Kategoriename;

        public string GegenbuchungKontoName => GegenKonto?.Kontoname;

        public string KategorienameWithUmbuchung => IsUmbuchung ? "Umbuchung " + GegenbuchungKontoName : Kategoriename;

        /// <summary>A stored booking is never a mirrored counter row.</summary>
        public bool IstAutomatischeGegenbuchung => false;

        /// <summary>A stored booking belongs to no forecast kind.</summary>
        public PrognoseBuchungType PrognoseType => PrognoseBuchungType.None;

        /// <summary>Sets the home-currency amount from Betrag and Kurs (home = foreign / Kurs, to the cent).</summary>
        public void SetHauswaehrungsBetraege()
        {
            var betrag = Betrag.GetValueOrDefault();
            BetragHauswaehrung = Kurs.GetValueOrDefault() == 0 ? betrag : Math.Round(betrag / Kurs.Value, 2, MidpointRounding.AwayFromZero);
        }

        private int? SetKategorie(int index, Kategorie kategorie)
        {
            _kategorien[index] = kategorie;
            return kategorie?.KategorieID;
        }
    }
}
