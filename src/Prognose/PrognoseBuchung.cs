/*
 * Models one row of a Prognose booking tree: each instance gets a process-wide increasing ID, may
 * wrap an IAuswertungBuchung, and may hold child rows. Betrag, BetragHauswaehrung, Valuta and
 * Verwendungszweck return a locally set value when there is one and otherwise fall back to the
 * wrapped booking, while most other properties read straight through to it. RecalcChilds turns a
 * parent into a sum row by totalling its children's amounts and storing the totals as its own
 * overrides, so children must be added with AddChild before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseBuchung : IPrognoseBuchung
	{
		/// <summary>
		/// Shared by all instances: the first object built gets ID 1, the next 2, and so on, with
		/// no reset.
		/// </summary>
		private static int _nextId;
		/// <summary>
		/// Override values: while one of these is null, the matching property falls back to
		/// AuswertungBuchung.
		/// </summary>
		private decimal? _betrag;
		private decimal? _betragHauswaehrung;

		private DateTime? _valuta;
		private string _verwendungszweck;

		private static int GetNextId()
		{
			return ++_nextId;
		}

		public PrognoseBuchung()
		{
			ID = GetNextId();

			//das erste Feld ist ein Summenfeld (wenn Childs vorhanden sind)
			Childs = null;
		}

		public object Marker { get; set; }

		public PrognoseBuchungType PrognoseBuchungType { get; set; }

		public IAuswertungBuchung AuswertungBuchung { get; set; }

		public int ID { get; private set; }

		public int ParentID { get; set; }

		public decimal? StandHauswaehrung { get; set; }

		public decimal? Stand { get; set; }

		public bool Kursiv { get; set; }

		public bool Zurueckgestellt { get; set; }

		public bool VorgemerktZukuenftig { get; set; }

		public bool ShowWarning { get; set; }

		public string WarningTooltip { get; set; }

		public object Tag { get; set; }

		/// <summary>
		/// Stays null until the first non-null child is added, so callers must handle a null list
		/// for rows without children.
		/// </summary>
		public List<IPrognoseBuchung> Childs { get; private set; }

		#region Method Impl

		public void AddChild(IPrognoseBuchung child)
		{
			// A null child is ignored, so AddChild never adds null entries.
			if(child == null)
			{
				return;
			}

			if(Childs == null)
			{
				Childs = new List<IPrognoseBuchung>();
			}

			Childs.Add(child);
		}

		//berechnet die Summe der Childs
		//wichtig: automatischeGegenbuchungenBeruecksichtigen darf nur für Zentralkonto auf true gesetzt werden, ansonsten wird der Saldo falsch berechnet! 
		public void RecalcChilds(bool automatischeGegenbuchungenBeruecksichtigen)
		{

			// Returns with Stand and Betrag unchanged when there is nothing to sum or the wrapped
			// booking is a split category.
			if(AuswertungBuchung == null || Childs == null || AuswertungBuchung.IsSplitKategorie)
			{
				return;
			}
			Stand = 0;
			StandHauswaehrung = 0;

			// Example: children with Betrag 100, -30, null and an automatic counterbooking of 50
			// give Stand 70 when the flag is false and 120 when it is true. Children without an
			// AuswertungBuchung are always skipped, and a null Betrag counts as 0.
			foreach(var pb in Childs.Where(pb => ((pb.AuswertungBuchung != null) && (automatischeGegenbuchungenBeruecksichtigen || !pb.AuswertungBuchung.IstAutomatischeGegenbuchung))).ToList())
			{
				Stand = Stand + (pb.Betrag ?? 0);
				StandHauswaehrung = StandHauswaehrung + (pb.BetragHauswaehrung ?? 0);
			}

			// Writing the totals into the override fields makes Betrag and BetragHauswaehrung
			// report the sum instead of the wrapped booking's own amount.
			Betrag = Stand ?? 0;
			BetragHauswaehrung = StandHauswaehrung ?? 0;
		}

		#endregion

		public decimal? Betrag
		{
			// Returns the override if it is set, otherwise the wrapped booking's amount, and null
			// when neither exists.
			get { return _betrag ?? AuswertungBuchung?.Betrag; }
			set { _betrag = value; }
		}

		public decimal? BetragHauswaehrung
		{
			get { return _betragHauswaehrung ?? AuswertungBuchung?.BetragHauswaehrung; }
			set { _betragHauswaehrung = value; }
		}

		public DateTime? Valuta
		{
			get { return _valuta ?? AuswertungBuchung?.Valuta; }
			set { _valuta = value; }
		}

		public string Verwendungszweck
		{
			// Unlike Betrag and Valuta, this fallback reads AuswertungBuchung without a null
			// check, so a wrapped booking is needed whenever no override is set.
			get { return _verwendungszweck ?? AuswertungBuchung.Verwendungszweck; }
			set { _verwendungszweck = value; }
		}

		/// <summary>
		/// This and the pass-through properties after it read AuswertungBuchung directly, so it
		/// must be set before they are read.
		/// </summary>
		public string Kategoriename { get { return AuswertungBuchung.Kategoriename; } }

		public string GegenbuchungKontoName { get { return AuswertungBuchung.GegenbuchungKontoName; } }

		public int? GegenBuchungId { get { return AuswertungBuchung.GegenBuchungID; } }

		public string KategorienameWithUmbuchung { get { return AuswertungBuchung.KategorienameWithUmbuchung; } }

		public bool IsUmbuchung { get { return AuswertungBuchung.IsUmbuchung; } }

		public string Kontoname { get { return AuswertungBuchung.Kontoname; } }

		public string Empfaenger { get { return AuswertungBuchung.Empfaenger; } }

		public string Notiz { get { return AuswertungBuchung.Notiz; } }

		/// <summary>
		/// Rows of type TagessaldoZentralkonto report null without reading AuswertungBuchung. All
		/// other rows cast the wrapped booking's type to int.
		/// </summary>
		public int? Buchungstyp { get { return PrognoseBuchungType == PrognoseBuchungType.TagessaldoZentralkonto ? null : (int?) AuswertungBuchung.Buchungstyp; } }

		public BuchungsTyp? BuchungstypEnum { get { return Buchungstyp == null ? (BuchungsTyp?) null : (BuchungsTyp) Buchungstyp.Value; } }

		public decimal? MwstSatz { get { return AuswertungBuchung.MWSTSatz; } }

		/// <summary>
		/// Returns the literal "Keine" when the wrapped booking has no Kategorie2. The next three
		/// properties follow the same rule.
		/// </summary>
		public string Kategorie2Name { get { return AuswertungBuchung.Kategorie2 == null ? "Keine" : AuswertungBuchung.Kategorie2.Kategoriename; } }

		public string Kategorie3Name { get { return AuswertungBuchung.Kategorie3 == null ? "Keine" : AuswertungBuchung.Kategorie3.Kategoriename; } }

		public string Kategorie4Name { get { return AuswertungBuchung.Kategorie4 == null ? "Keine" : AuswertungBuchung.Kategorie4.Kategoriename; } }

		public string Kategorie5Name { get { return AuswertungBuchung.Kategorie5 == null ? "Keine" : AuswertungBuchung.Kategorie5.Kategoriename; } }

		/// <summary>
		/// Bic and Iban expose the wrapped booking's EmpfBLZ and EmpfKontonummer fields under these
		/// names.
		/// </summary>
		public string Bic { get { return AuswertungBuchung.EmpfBLZ; } }

		public string Iban { get { return AuswertungBuchung.EmpfKontonummer; } }

		public decimal? Netto { get { return AuswertungBuchung.NettoHauswaehrung; } }

		public decimal? Mwst { get { return AuswertungBuchung.MWSTHauswaehrung; } }
	}
}
