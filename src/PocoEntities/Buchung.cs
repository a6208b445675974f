/*
 * Holds one stored booking row: amounts, dates, recipient data, up to five category ids, and links
 * to account, counter account, address, order, counter booking and split main booking. Each link
 * keeps an id property in step with a held object: the setters write both, and the getters pass
 * the id and the held object to GetEntity. A split part points to its main row through SplittID,
 * and SplittBuchungSet gathers the rows whose SplittID equals this BuchungID. The static
 * Steuerbaum is shared by all bookings and is changed only through InitSteuerkategorie.
 */
using System;
using System.Collections.Generic;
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
        private Termin _termin;
        private DateTime? _auswertungsdatum;
        private Adresse _adresse;
        private Buchung _splittHauptBuchung;
        /// <summary>
        /// Holds one category per slot 0 to 4 for Kategorie1 to Kategorie5; the getter uses a slot
        /// only while its id matches.
        /// </summary>
        private readonly Kategorie[] _kategorien = new Kategorie[5];

        public int BuchungID { get; set; }

        public int? KontoID { get; set; }

        public decimal? Betrag { get; set; }

        /// <summary>
        /// Written by SetHauswaehrungsBetraege from Betrag and Kurs.
        /// </summary>
        public decimal BetragHauswaehrung { get; set; }

        /// <summary>
        /// Foreign units per home unit; null or 0 means SetHauswaehrungsBetraege does no
        /// conversion.
        /// </summary>
        public decimal? Kurs { get; set; }

        /// <summary>The kind of row: 0 booked, 1 outbox order, 2 expected, 3 future, 4 scheduled (vorgemerkt).</summary>
        public int Buchungstyp { get; set; }

        public int? Art { get; set; }

        public string Vorgang { get; set; }

        public DateTime Valuta { get; set; }

        public DateTime Buchungsdatum { get; set; }

        /// <summary>The date the booking is evaluated at; the Valuta unless set.</summary>
        public DateTime Auswertungsdatum
        {
            // Falls back to Valuta until a date is set. The setter takes a non-null DateTime, so
            // it cannot bring the fallback back.
            get => _auswertungsdatum ?? Valuta;
            set => _auswertungsdatum = value;
        }

        public decimal? MWSTSatz { get; set; }

        public decimal? NettoHauswaehrung { get; set; }

        public decimal? MWSTHauswaehrung { get; set; }

        public string Notiz { get; set; }

        public int SteuerRelevanz { get; set; }

        public int? TerminID { get; set; }

        public string Empfaenger { get; set; }

        public string EmpfBLZ { get; set; }

        public string EmpfKontonummer { get; set; }

        public string Verwendungszweck { get; set; }

        public int? AdresseID { get; set; }

        public bool? Legitimiert { get; set; }

        public bool? Gelesen { get; set; }

        public int? KategorieID1 { get; set; }

        public int? KategorieID2 { get; set; }

        public int? KategorieID3 { get; set; }

        public int? KategorieID4 { get; set; }

        public int? KategorieID5 { get; set; }

        /// <summary>The BuchungID of the split main booking of a split part, else null.</summary>
        public int? SplittID { get; set; }

        public int? GegenBuchungID { get; set; }

        public int? GegenkontoID { get; set; }

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            // Setting stores the object and copies its KontoID; null clears KontoID. Adresse,
            // GegenKonto and Termin follow the same rule.
            set
            {
                _konto = value;
                KontoID = value?.KontoID;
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

        public Konto GegenKonto
        {
            get => GetEntity(GegenkontoID, _gegenKonto);
            set
            {
                _gegenKonto = value;
                GegenkontoID = value?.KontoID;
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

        /// <summary>
        /// Has no held object or setter: only GegenBuchungID is passed to GetEntity.
        /// </summary>
        public Buchung GegenBuchung => GetEntity<Buchung>(GegenBuchungID);

        /// <summary>
        /// Each setter stores the object in its slot and writes its id, or null for none, to the
        /// matching KategorieID.
        /// </summary>
        public Kategorie Kategorie1 { get => GetKategorie(0, KategorieID1); set => KategorieID1 = SetKategorie(0, value); }

        public Kategorie Kategorie2 { get => GetKategorie(1, KategorieID2); set => KategorieID2 = SetKategorie(1, value); }

        public Kategorie Kategorie3 { get => GetKategorie(2, KategorieID3); set => KategorieID3 = SetKategorie(2, value); }

        public Kategorie Kategorie4 { get => GetKategorie(3, KategorieID4); set => KategorieID4 = SetKategorie(3, value); }

        public Kategorie Kategorie5 { get => GetKategorie(4, KategorieID5); set => KategorieID5 = SetKategorie(4, value); }

        public string Kategoriename => Kategorie1?.Kategoriename;

        /// <summary>
        /// Reads "Keine" when the slot has no category.
        /// </summary>
        public string Kategorie2Name => Kategorie2?.Kategoriename ?? "Keine";

        public string Kategorie3Name => Kategorie3?.Kategoriename ?? "Keine";

        public string Kategorie4Name => Kategorie4?.Kategoriename ?? "Keine";

        public string Kategorie5Name => Kategorie5?.Kategoriename ?? "Keine";

        /// <summary>
        /// 0 stands for no category in these four.
        /// </summary>
        public int KategorieId2NonNull => KategorieID2 ?? 0;

        public int KategorieId3NonNull => KategorieID3 ?? 0;

        public int KategorieId4NonNull => KategorieID4 ?? 0;

        public int KategorieId5NonNull => KategorieID5 ?? 0;

        /// <summary>
        /// NotMapped keeps this cast wrapper out of the stored columns; Buchungstyp holds the
        /// value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public BuchungsTyp BuchungstypEnum
        {
            get => (BuchungsTyp)Buchungstyp;
            set => Buchungstyp = (int)value;
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public Buchungsart ArtEnum
        {
            // A null Art reads as the enum value of 0.
            get => (Buchungsart)Art.GetValueOrDefault();
            set => Art = (int)value;
        }

        /// <summary>The split main booking of a split part; setting it makes this booking its part.</summary>
        public Buchung SplittHauptBuchung
        {
            get => GetEntity(SplittID, _splittHauptBuchung);
            set
            {
                // Null makes this booking no longer a split part, since SplittID becomes null.
                _splittHauptBuchung = value;
                SplittID = value?.BuchungID;
            }
        }

        /// <summary>The split parts of a split main booking.</summary>
        public ICollection<Buchung> SplittBuchungSet => GetSet<Buchung>(b => b.SplittID == BuchungID);

        /// <summary>The outbox entries of this booking.</summary>
        public IEnumerable<Ausgangskorb> AusgangskorbSet => GetSet<Ausgangskorb>(a => a.BuchungID == BuchungID);

        /// <summary>
        /// Same as SplittHauptBuchung, under the name ISplitablePoco uses.
        /// </summary>
        public Buchung HauptSplit
        {
            get => SplittHauptBuchung;
            set => SplittHauptBuchung = value;
        }

        ISplitablePoco ISplitablePoco.HauptSplit
        {
            get => SplittHauptBuchung;
            // The cast throws InvalidCastException for any other ISplitablePoco type; null passes
            // and clears SplittID.
            set => SplittHauptBuchung = (Buchung)value;
        }

        /// <summary>
        /// Gives the split parts to callers that know only the interface.
        /// </summary>
        public IEnumerable<ISplitablePoco> SplitSet => SplittBuchungSet;

        /// <summary>
        /// True on a split main row, for example KategorieID1 = 1; a null KategorieID1 gives false.
        /// </summary>
        public bool IsSplitKategorie => KategorieID1 == SplitKategorieID;

        /// <summary>
        /// Any counter account id, whatever its value, marks a transfer.
        /// </summary>
        public bool IsUmbuchung => GegenkontoID.HasValue;

        public string Kontoname => Konto?.Kontoname;

        public string GegenbuchungKontoName => GegenKonto?.Kontoname;

        public string KategorienameWithUmbuchung => IsUmbuchung ? "Umbuchung " + GegenbuchungKontoName : Kategoriename;

        /// <summary>A stored booking is never a mirrored counter row.</summary>
        public bool IstAutomatischeGegenbuchung => false;

        /// <summary>A stored booking belongs to no forecast kind.</summary>
        public PrognoseBuchungType PrognoseType => PrognoseBuchungType.None;

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            // The returned rows are not kept here.
            uow.GetRepository<Buchung>().GetAll();
        }

        /// <summary>Sets the amount in the home currency from Betrag and the rate Kurs (foreign units per home unit).</summary>
        public void SetHauswaehrungsBetraege()
        {
            // A null Betrag counts as 0, so the result is then 0.
            var betrag = Betrag.GetValueOrDefault();
            // A null or zero Kurs copies the amount unchanged. Otherwise the code divides and
            // rounds to cents with midpoints away from zero: Betrag 10.25 with Kurs 2 gives 5.125,
            // which is stored as 5.13.
            BetragHauswaehrung = Kurs.GetValueOrDefault() == 0 ? betrag : Math.Round(betrag / Kurs.Value, 2, MidpointRounding.AwayFromZero);
        }

        private Kategorie GetKategorie(int slot, int? id)
        {
            // The held object is offered only while its id equals the slot's current id. After a
            // KategorieID is changed directly, null is passed, so the earlier object is not handed
            // to GetEntity.
            return GetEntity(id, _kategorien[slot]?.KategorieID == id ? _kategorien[slot] : null);
        }

        private int? SetKategorie(int slot, Kategorie kategorie)
        {
            _kategorien[slot] = kategorie;
            // A null category returns null, which clears the slot's id.
            return kategorie?.KategorieID;
        }

        /// <summary>The category tree that holds the tax categories of the bookings; None when there is none.
        /// The classes here keep no derived values, so <paramref name="force"/> changes nothing.</summary>
        public static CategoryTrees Steuerbaum { get; private set; }

        public static void InitSteuerkategorie(CategoryTrees steuerBaum, bool force)
        {
            // Static and shared by all bookings; each call replaces the value.
            Steuerbaum = steuerBaum;
        }
    }
}
