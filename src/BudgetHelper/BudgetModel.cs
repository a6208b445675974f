/*
 * Computes budget figures from bookings. It loads the budget, booking, category, account,
 * assignment and detail sets from the default unit of work, and it turns Update notifications from
 * the booking, category, account and detail sets, plus a change of the evaluation-date setting,
 * into one DataChanged event. Bookings are narrowed to eligible accounts and to a date range,
 * using either evaluation date or value date as the setting chooses. They are then matched to each
 * budget through its category assignments, either by exact category or by trie ranges that cover
 * subcategories. Budgeted amounts are found by walking a budget's detail records backwards from
 * the period end. Dispose detaches the handlers that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.BudgetHelper
{
	public class BudgetModel : IDisposable
	{
		/// <summary>
		/// Home-currency abbreviation, used as the suffix of the range text that
		/// CalcBudgetForIntervall builds.
		/// </summary>
		private string _waehrungskürzel;
		private bool _disposed;

		public IActiveEntities<Budget> Budgets { get; set; }
		public IActiveEntities<Buchung> Buchungen { get; set; }
		public IActiveEntities<Kategorie> Kategorien { get; protected set; }
		public IEntityRepository<BudgetZuordnung> Zuordnungen { get; set; }
		public IEntityRepository<BudgetDetail> Details { get; set; }
		public IActiveEntities<Konto> Konten { get; protected set; }
		/// <summary>
		/// First and last dates of non-plain bookings. Only GetCalculatedCollection sets them, so
		/// the all-time narrowing in CalcBudgetiert and CalcBudgetForIntervall sees
		/// default(DateTime) until that has run.
		/// </summary>
		public DateTime DateFirstBuchung { get; protected set; }
		public DateTime DateLastBuchung { get; protected set; }
		internal static readonly DateTime MinDate = new DateTime(1753, 1, 1);
		internal static readonly DateTime MaxDate = new DateTime(9999, 1, 1);
		/// <summary>
		/// Carries no payload; listeners must recompute whatever they show.
		/// </summary>
		public event EventHandler<EventArgs> DataChanged;

		public BudgetModel()        
		{
			// Calling the virtual GetActiveEntities from here means an override runs before the
			// body of any derived constructor.
			Init();    
		}
		protected void Init()        
		{
			GetActiveEntities();
			var waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>();
			// Falls back to "€" when no cache is registered or it has no home currency.
			_waehrungskürzel = waehrungsCache?.Hauswaehrung?.Kuerzel ?? "€";        
		}
		/// <summary>
		/// Every set comes from the same default unit of work. Each subscription made here has a
		/// matching removal in Dispose, so a new handler needs one there too.
		/// </summary>
		protected virtual void GetActiveEntities()        
		{
			Budgets = DataProviderContainer.DefaultUnitOfWork.CreateActiveEntities<Budget>();
			Buchungen = DataProviderContainer.DefaultUnitOfWork.CreateActiveEntities<Buchung>();
			Buchungen.ObjectSetChanged += OnBuchungenOnObjectSetChanged;
			Kategorien = DataProviderContainer.DefaultUnitOfWork.CreateActiveEntities<Kategorie>();
			Kategorien.ObjectSetChanged += OnKategorienObjectSetChanged;
			Zuordnungen = DataProviderContainer.DefaultUnitOfWork.GetRepository<BudgetZuordnung>();
			Konten = DataProviderContainer.DefaultUnitOfWork.CreateActiveEntities<Konto>();
			// Only the account set is null-checked before subscribing.
			if (Konten != null)
			{
				Konten.ObjectSetChanged += OnKontenOnObjectSetChanged;
			}
			Details = DataProviderContainer.DefaultUnitOfWork.GetRepository<BudgetDetail>();
			Details.ObjectSetChanged += OnBudgetDetailsObjectSetChanged;
			// The settings singleton keeps a reference to this model through the handler until
			// Dispose removes it.
			ProgrammEinstellungen.Instance.PropertyChanged += OnProgrammEinstellungen_PropertyChanged;        
		}
		/// <summary>
		/// Inserts, deletes and other change types are ignored; only Update raises DataChanged, and
		/// the other set handlers filter the same way.
		/// </summary>
		private void OnBudgetDetailsObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
		{
			if (e.ObjectSetChangedType==ObjectSetChangedTypes.Update)
			{
				RaiseDataChangedEvent();
			}
		}

		private void OnProgrammEinstellungen_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "AuswertungsdatumVerwenden")
			{
				RaiseDataChangedEvent();
			}
		}

		private void OnBuchungenOnObjectSetChanged(IActiveEntities<Buchung> activeEntities, ObjectSetChangedEventArgs objectSetChangedEventArgs)
		{
			if (objectSetChangedEventArgs.ObjectSetChangedType==ObjectSetChangedTypes.Update)
			{
				RaiseDataChangedEvent();
			}
		}
		private void OnKontenOnObjectSetChanged(IActiveEntities<Konto> activeEntities, ObjectSetChangedEventArgs objectSetChangedEventArgs)
		{
			if (objectSetChangedEventArgs.ObjectSetChangedType == ObjectSetChangedTypes.Update)
			{
				RaiseDataChangedEvent();
			}
		}
		private void OnKategorienObjectSetChanged(IActiveEntities<Kategorie> activeentities, ObjectSetChangedEventArgs e)
		{
			if (e.ObjectSetChangedType==ObjectSetChangedTypes.Update)
			{
				RaiseDataChangedEvent();
			}
		}
		private void RaiseDataChangedEvent()        
		{
			DataChanged?.Invoke(this, new EventArgs());
		}        
		#region Budget
		/// <summary>
		/// Uses today as the reference date and includes one-off amounts.
		/// </summary>
		public void CalculateCollection(IEnumerable<Budget> budgets)       
		{
			CalculateCollection(budgets, DateTime.Today, true);
		}
		public void CalculateCollection(IEnumerable<Budget> budgets, bool includeEinmalBetraege)       
		{
			CalculateCollection(budgets, DateTime.Today, includeEinmalBetraege);
		}
		/// <summary>
		/// Each budget gets its own period: the interval of its IntervallEnum that contains date,
		/// anchored at the start date of the first detail in the set's order. Bookings are filtered
		/// for that period, then Gebucht and Budgetiert are written onto the budget.
		/// </summary>
		public void CalculateCollection(IEnumerable<Budget> budgets, DateTime date, bool includeEinmalBetraege)       
		{
			if (budgets == null)
			{
				throw new ValueNullException("budgets");
			}
			foreach (var budget in budgets)
			{
				var firstBudgetDetailForDate = budget.BudgetDetailSet.FirstOrDefault()?.StartDatum;
				var zeitraum = new Zeitraum { Von = BudgetIntervallHelper.GetFirstOfIntervall(date, budget.IntervallEnum, firstBudgetDetailForDate),
											  Bis = BudgetIntervallHelper.GetEndOfIntervall(date, budget.IntervallEnum, firstBudgetDetailForDate) };
				var buchungen = FilterBuchungen(zeitraum);
				CalcGebucht(budget, buchungen);
				CalcBudgetiert(budget, zeitraum, includeEinmalBetraege);
			}
		}
		/// <summary>
		/// The flags are OR-ed together. A null or empty list gives None, which returns an empty
		/// list before any calculation. Otherwise every budget is recomputed over zeitraum. A
		/// budget is returned only when its type flag (Ausgang or Eingang) is set and neither the
		/// Verfehlt nor the NichtInZeitraum filter marks it as skipped.
		/// </summary>
		public IEnumerable<Budget> GetCalculatedCollection(Zeitraum zeitraum, IEnumerable<BudgetFilterEnum> budgetFilterItems)        
		{
			var budgetFilter = BudgetFilterEnum.None;
			if (budgetFilterItems != null)
			{
				foreach (var filterSetting in budgetFilterItems)
				{
					budgetFilter |= filterSetting;
				}
			}
			var budgetsFiltered = new List<Budget>();
			if (budgetFilter == BudgetFilterEnum.None)
			{
				return budgetsFiltered;
			}
			if (Buchungen.Any())
			{
				// Dates at or below the SQL CE minimum are dropped. The distinct sorted list gives
				// the first and last booking date, and with no dates left the previous values
				// stay.
				var filteredBuchungen = Buchungen.Where(b=>b.BuchungstypEnum!=BuchungsTyp.Buchung);
				var inPast = (ProgrammEinstellungen.AuswertungsdatumVerwenden ? filteredBuchungen.Select(b => b.Auswertungsdatum) : filteredBuchungen.Select(b => b.Valuta))
					.Distinct()
					.Where(b => b > DateUtils.SqlCeMinDate)
					.OrderBy(d => d)
					.ToList();
				if (inPast.Any())
				{
					DateFirstBuchung = inPast.FirstOrDefault();
					DateLastBuchung = inPast.LastOrDefault();
				}
			}
			// Trie codes are rebuilt before CalcGebucht, whose subcategory matching compares
			// TrieCodeLeftID and TrieCodeRightID ranges.
			TrieCode.UpdateTrieCode(Kategorien.ToList());
			var buchungen = FilterBuchungen(zeitraum);
			foreach (var budget in Budgets.ToList())
			{
				// Budgetiert, Gebucht and the interval text are all set before the filter loop
				// below reads Differenz and Budgetiert.
				CalcBudgetiert(budget, zeitraum, (budgetFilter & BudgetFilterEnum.Einmalbeträge) == BudgetFilterEnum.Einmalbeträge);
				CalcGebucht(budget, buchungen);
				CalcBudgetForIntervall(budget, zeitraum);
			}
			foreach (var budget in Budgets)
			{
				var skip = false;
				// Example: flags Ausgang|Verfehlt on an expense budget with Differenz -20 and
				// UeberschreitenIsGruen not true. Verfehlt returns true, so skip stays false and
				// the budget is added.
				if ((budgetFilter & BudgetFilterEnum.Verfehlt)==BudgetFilterEnum.Verfehlt)
				{
					skip = !Verfehlt(budget, budget.Differenz);
				}
				if ((budgetFilter & BudgetFilterEnum.NichtInZeitraum) == BudgetFilterEnum.NichtInZeitraum)
				{
					// With NichtInZeitraum, a budget already skipped stays skipped; otherwise it
					// is also dropped when it lies outside the period or budgets exactly zero.
					skip = skip || !IsBudgetInZeitraum(budget, zeitraum) || budget.Budgetiert==0;
				}
				if ((budgetFilter & BudgetFilterEnum.Ausgang) == BudgetFilterEnum.Ausgang
					&& !skip && budget.TypEnum == BudgetTyp.Ausgang)
				{
					budgetsFiltered.Add(budget);
				}
				if ((budgetFilter & BudgetFilterEnum.Eingang) == BudgetFilterEnum.Eingang
					&& !skip && budget.TypEnum == BudgetTyp.Eingang)
				{
					budgetsFiltered.Add(budget);
				}
			}
			return budgetsFiltered;       
		}

		/// <summary>
		/// A budget overlaps when its latest Ende detail starts after CalcVon and its earliest
		/// detail starts no later than CalcBis. A null bound from either side counts as open.
		/// </summary>
		public bool IsBudgetInZeitraum(Budget budget, Zeitraum zeitraum)
		{
			if (budget == null)
			{
				throw new ValueNullException("budget");
			}
			if (zeitraum == null)
			{
				throw new ValueNullException("zeitraum");
			}
			var firstBudgetStart = budget.BudgetDetailSet.Min(detail => detail.StartDatum);
			var lastBudgetStart = budget.BudgetDetailSet.Where(d => d.Typ == (int)BudgetDetailTyp.Ende)
				.Max(d => d.StartDatum);
			if (lastBudgetStart!=null && lastBudgetStart <= zeitraum.CalcVon) return false;
			if (firstBudgetStart!=null && firstBudgetStart > zeitraum.CalcBis) return false;
			return true;
		}
		/// <summary>
		/// Beyond overlapping, requires the budget interval that begins at CalcVon (today when
		/// null) to end no later than CalcBis.
		/// </summary>
		public bool IsBudgetKomplettInZeitraum(Budget budget, Zeitraum zeitraum)
		{
			if (budget == null)
			{
				throw new ValueNullException("budget");
			}
			if (zeitraum == null)
			{
				throw new ValueNullException("zeitraum");
			}
			if (!IsBudgetInZeitraum(budget, zeitraum))
			{
				return false;
			}
			var endOfIntervall = BudgetIntervallHelper.GetEndOfIntervall(zeitraum.CalcVon ?? DateTime.Today,budget.IntervallEnum);
			if (endOfIntervall > zeitraum.CalcBis)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// By default a negative difference means missed. Two cases invert this: an expense budget
		/// whose overrun counts as green, and an income budget whose overrun is explicitly not
		/// green; there a positive difference means missed. A null UeberschreitenIsGruen keeps the
		/// default. Example: Eingang, flag false, difference 50 gives true.
		/// </summary>
		public bool Verfehlt(Budget budget, decimal differenzGebuchtBudgetiert)        
		{
			if (budget == null)
			{
				throw new ValueNullException("budget");
			}
			bool verfehlt = differenzGebuchtBudgetiert < 0;
			if (budget.TypEnum == BudgetTyp.Ausgang && budget.UeberschreitenIsGruen == true)
			{
				return differenzGebuchtBudgetiert > 0;
			}
			if (budget.TypEnum == BudgetTyp.Eingang && budget.UeberschreitenIsGruen == false)
			{
				return differenzGebuchtBudgetiert > 0;
			}
			return verfehlt;        
		}

		public void CalcGebucht(Budget budget, IList<Buchung> inTimeIntervall)        
		{
			if (budget == null)
			{
				throw new ValueNullException("budget");
			}
			// A fresh scratch list, so only bookings matched here are summed.
			var buchungen = new List<Buchung>();
			budget.Gebucht = CalcGebuchtAsDecimal(budget, inTimeIntervall, buchungen);
		}
		/// <summary>
		/// Sums BetragHauswaehrung over the whole list. Entries the caller's list already holds are
		/// therefore included, and the list also returns the matched bookings to the caller.
		/// </summary>
		public decimal CalcGebuchtAsDecimal(Budget budget, IList<Buchung> inTimeIntervall, List<Buchung> buchungen)        
		{
			GetBuchungenForBudget(inTimeIntervall, budget, buchungen);
			return buchungen.Sum(b => b.BetragHauswaehrung);
		}

		/// <summary>
		/// Returns 0 only when year, month and day all match.
		/// </summary>
		private int ComapareDate(DateTime d1, DateTime d2)
		{
			if (d1.Year > d2.Year)
			{
				return 1;
			}
			if (d1.Month > d2.Month)
			{
				return 1;
			}
			if (d1.Day > d2.Day)
			{
				return 1;
			}
			if (d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day)
			{
				return 0;
			}
			return -1;
		}
		/// <summary>
		/// Steps back one month. When startDate is the last day of its month, the result snaps to
		/// month end. Example: from 30 Apr, AddMonths(-1) gives 30 Mar, which snaps to 31 Mar.
		/// </summary>
		private DateTime GetNextDate(DateTime date, DateTime startDate)
		{
			//if we want the start and end of month the day could not be correct like 30.02.2012.
			//Thats why we need to set the day one before the first day of the month
			var nextDate = date.AddMonths(-1);
			if (ComapareDate(DateUtils.GetMonthEnd(startDate), startDate) == 0)
			{
				nextDate = DateUtils.GetMonthEnd(nextDate);
			}
			return nextDate;
		}
		/// <summary>
		/// Calculates the Budget for the given date
		/// </summary>
		public void CalcBudgetiert(Budget budget, Zeitraum zeitraum, bool einmalbetraege)
		{
			if (zeitraum == null)
			{
				throw new ValueNullException("zeitraum");
			}
			if (budget == null)
			{
				throw new ValueNullException("budget");
			}
			// For the all-time period the range is clamped to the first and last booking dates. A
			// missing bound falls back to 2 Jan 1900.
			var isZeitraumAlle = IsZeitraumAlle(zeitraum);
			var minDate = new DateTime(1900, 1, 2);
			var startDate = isZeitraumAlle ? DateUtils.GetMaxDate(zeitraum.CalcVon ?? minDate, DateFirstBuchung) : zeitraum.CalcVon ?? minDate;
			var endDate = isZeitraumAlle ? DateUtils.GetMinDate(zeitraum.CalcBis ?? minDate, DateLastBuchung) : zeitraum.CalcBis ?? minDate;
			var budgetiert = CalcBudgetiert(budget, einmalbetraege, endDate, startDate);
			budget.Budgetiert = budgetiert;
		}
		/// <summary>
		/// Walks the details newest first while curDate moves backward from endDate. One-off
		/// details count only when included and dated within startDate..endDate, and they never
		/// move curDate. A recurring detail fills every step from curDate back to its own start
		/// date, so a newer detail covers the dates after its start and older details only see what
		/// is left.
		/// </summary>
		public decimal CalcBudgetiert(Budget budget, bool einmalbetraege, DateTime endDate, DateTime startDate)        
		{
			var curDate = endDate;
			var budgetiert = decimal.Zero;
			foreach (var budgetDetail in budget.BudgetDetailSet.OrderByDescending(b => b.StartDatum))
			{
				if (budgetDetail.Typ == (int)BudgetDetailTyp.Einmalbetrag)
				{
					if (einmalbetraege && budgetDetail.StartDatum >= startDate && budgetDetail.StartDatum <= endDate)
					{
						budgetiert += budgetDetail.Betrag ?? 0;
					}
					continue;
				}
				if (budgetDetail.StartDatum < curDate)
				{
					if (budget.IntervallEnum == BudgetIntervall.Wöchentlich)
					{
						// Weekly: each step runs from the week start (clamped to startDate) to
						// curDate. A full week adds Betrag and a partial week adds a per-day
						// share. Example: Betrag 70 over 7 days is 10 per day, so a 3-day partial
						// week adds 30.
						var totalDays = BudgetIntervallHelper.GetIntervallsDays(curDate, budget.IntervallEnum);
						var budgetPerDay = (budgetDetail.Betrag ?? 0) / totalDays;

						while (budgetDetail.StartDatum < curDate && curDate >= startDate)
						{
							var fromDate = DateUtils.GetWeekStart(curDate);
							if (fromDate < startDate)
							{
								fromDate = startDate;
							}
							var days = BudgetIntervallHelper.GetDays(fromDate, curDate, budget.IntervallEnum);
							if (days != totalDays)
							{
								budgetiert += budgetPerDay * days;
							}
							else
							{
								budgetiert += budgetDetail.Betrag ?? 0;
							}
							// Moving to the day before fromDate lands curDate in the previous
							// week.
							curDate = fromDate.AddDays(-1);
						}
					}
					else
					{
						// Other intervals: each month adds Betrag divided by the months per
						// interval. When the whole range is shorter than the current month, that
						// amount is scaled to the range's days. Example with months 3, Betrag 300
						// and a 10-day range in a 30-day month: 300/3/30*10 = 33.33.
						var months = BudgetIntervallHelper.GetMonthsOfIntervall(budget.IntervallEnum);
						var totalDays = (endDate - startDate).Days + 1;
						var monthDays = (DateUtils.GetMonthEnd(curDate) - DateUtils.GetMonthStart(curDate)).Days + 1;
						var budgetPerMonth = totalDays < monthDays ? ((budgetDetail.Betrag ?? 0) / months) / monthDays * totalDays : (budgetDetail.Betrag ?? 0) / months;
						while (budgetDetail.StartDatum < curDate && curDate >= startDate)
						{
							budgetiert += budgetPerMonth;
							curDate = GetNextDate(curDate, endDate);
						}
					}
				}
				// Details are ordered newest first, so once one starts before startDate no older
				// one can add to the range.
				if (budgetDetail.StartDatum < startDate)
				{
					break;
				}
			}
			return budgetiert;
		}

		public void CalcBudgetForIntervall(Budget budget, Zeitraum zeitraum)
		{
			var isZeitraumAlle = IsZeitraumAlle(zeitraum);
			var minDate = new DateTime(1900, 1, 2);
			// Uses the same all-time clamping as CalcBudgetiert. min and max are discarded and
			// only the text is stored.
			var startDate = isZeitraumAlle ? DateUtils.GetMaxDate(zeitraum.CalcVon ?? minDate, DateFirstBuchung) : zeitraum.CalcVon ?? minDate;
			var endDate = isZeitraumAlle ? DateUtils.GetMinDate(zeitraum.CalcBis ?? minDate, DateLastBuchung) : zeitraum.CalcBis ?? minDate;
			decimal min;
			decimal max;
			var ergebnis = CalcBudgetForIntervall(budget, endDate, startDate, out min, out max);
			budget.BudgetiertIntervall = ergebnis;
		}
		/// <summary>
		/// When the budget's end date is at or before startDate or endDate, endDate becomes the day
		/// before it. In the first case endDate falls below startDate, no interval is visited, and
		/// the result is zero. Recurring and one-off details sit in separate newest-first lists,
		/// and their cursors ei and eii only move forward, so each detail is read at most once.
		/// </summary>
		public string CalcBudgetForIntervall(Budget budget, DateTime endDate, DateTime startDate, out decimal min, out decimal max)        
		{
			var end = budget.GetEndDate();
			if (end != null)
			{
				if (end <= startDate)
				{
					endDate = end.Value.AddDays(-1);
				}
				if (end <= endDate)
				{
					endDate = end.Value.AddDays(-1);
				}
			}
			DateTime curDate = endDate;
			min = decimal.MaxValue;
			max = decimal.MinValue;
			var entnommen = budget.BudgetDetailSet.Where(b => b.Typ == (int)BudgetDetailTyp.Intervall).OrderByDescending(b => b.StartDatum).ToList();
			var eingezahlt = budget.BudgetDetailSet.Where(b => b.Typ == (int)BudgetDetailTyp.Einmalbetrag).OrderByDescending(b => b.StartDatum).ToList();
			var ei = 0;
			var eii = 0;
			// Skips recurring details that start after endDate; the same pre-skip follows for
			// one-off details.
			var detailEntnommen = entnommen.Count > ei ? entnommen[ei++] : null;
			while (detailEntnommen != null && detailEntnommen.StartDatum > curDate)
			{
				detailEntnommen = entnommen.Count > ei ? entnommen[ei++] : null;
			}
			var detailEingezahlt = eingezahlt.Count > eii ? eingezahlt[eii++] : null;
			while (detailEingezahlt != null && detailEingezahlt.StartDatum > curDate)
			{
				detailEingezahlt = eingezahlt.Count > eii ? eingezahlt[eii++] : null;
			}
			// Walks back one interval at a time. Each interval's value is the recurring amount
			// that has started by the interval's end, plus the one-off amounts dated inside that
			// interval. min and max track the extremes over all intervals.
			while (curDate >= startDate)
			{
				decimal value = 0;
				var firstOfCurDateIntervall = BudgetIntervallHelper.GetFirstOfIntervall(curDate, budget.IntervallEnum);
				var endOfCurDate = BudgetIntervallHelper.GetEndOfIntervall(curDate, budget.IntervallEnum);
				while (detailEntnommen != null && detailEntnommen.StartDatum > curDate)
				{
					detailEntnommen = entnommen.Count > ei ? entnommen[ei++] : null;
				}
				// The recurring amount counts when its detail has started by the end of this
				// interval.
				if (detailEntnommen != null && detailEntnommen.StartDatum <= endOfCurDate)
				{
					value = value + (detailEntnommen?.Betrag ?? 0);
				}
				while (detailEingezahlt != null && firstOfCurDateIntervall <= detailEingezahlt.StartDatum && endOfCurDate >= detailEingezahlt.StartDatum)
				{
					value = value + (detailEingezahlt?.Betrag ?? 0);
					detailEingezahlt = eingezahlt.Count > eii ? eingezahlt[eii++] : null;
				}
				// Moving to the day before this interval's first day puts the next pass in the
				// previous interval.
				curDate = firstOfCurDateIntervall.AddDays(-1);

				if (min > value)
				{
					min = value;
				}
				if (max < value)
				{
					max = value;
				}
			}
			// The sentinels survive only when no interval was visited, and then both become zero.
			if (max == decimal.MinValue)
			{
				max = decimal.Zero;
			}
			if (min == decimal.MaxValue)
			{
				min = decimal.Zero;
			}
			// Differing extremes are printed so that the larger magnitude comes last. Example: min
			// -50 and max -10 give "-10.00 bis -50.00 €". Equal values print one amount. Decimal
			// separators follow the current culture.
			if (min != max)
			{
				return Math.Abs(min) > Math.Abs(max) ? 
						String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:F2} bis {1:F2} {2}", max, min, _waehrungskürzel)
						: String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:F2} bis {1:F2} {2}", min, max, _waehrungskürzel);
			}
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:F2} {1}", min, _waehrungskürzel);
  
		}        
		#endregion
		#region public
		/// <returns>Filter Buchungen for Prognose</returns>
		public List<Buchung> FilterBuchungen(Zeitraum zeitraum)        
		{
			// Null bounds become today further down.
			return FilterBuchungen(zeitraum.CalcVon, zeitraum.CalcBis);        
		}
		/// <returns>Filter Buchungen for Prognose</returns>
		public List<Buchung> FilterBuchungen(DateTime? von, DateTime? bis)
		{
			var buchungen = GetFilterBuchungenForPrognose();

			return FilterKontenGepruefteBuchungen(buchungen, von, bis);      
		}
		/// <returns>Filter Buchungen for Prognose</returns>
		public List<Buchung> GetFilterBuchungenForPrognose()
		{
			// Starts from the accounts rather than the Buchungen set. It takes the booking
			// collections of every account that is not a points account, not a depot and not
			// excluded from budgets.
			return
				Buchungen.UnitOfWork.GetRepository<Konto>().Where(k=>!k.IsPunktekonto && !k.IsDepot && k.IgnoreForBudget!=true)
					.ToList().SelectMany(k => k.BuchungKontoIDSet).ToList();
		}
		/// <returns>Buchungen for Zeitraum</returns>
		public List<Buchung> FilterBuchungen(IEnumerable<Buchung> buchungen, DateTime? von, DateTime? bis)        
		{
			// Applies the same account criteria as GetFilterBuchungenForPrognose, but to a given
			// sequence; bookings without an account are dropped.
			var filfterBuchungen = buchungen.Where(b =>b.Konto!=null 
					&& !b.Konto.IsPunktekonto 
					&& b.Konto.IsDepot==false
					&& b.Konto.IgnoreForBudget!=true);
			return FilterKontenGepruefteBuchungen(filfterBuchungen, von, bis);
		}
		/// <returns>Buchungen for the zeitraeume.</returns>
		public Dictionary<Zeitraum, List<Buchung>> FilterBuchungen(IEnumerable<Buchung> buchungen, IEnumerable<Zeitraum> zeitraeume)        
		{
			var filfterBuchungen = buchungen.Where(b => b.Konto != null
					   && !b.Konto.IsPunktekonto
					   && b.Konto.IsDepot == false
					   && b.Konto.IgnoreForBudget != true);
			return FilterKontenGepruefteBuchungen(filfterBuchungen, zeitraeume);
		}

		private List<Buchung> FilterKontenGepruefteBuchungen(IEnumerable<Buchung> buchungen, DateTime? von, DateTime? bis)        
		{
			// Null bounds become today, and both bounds are cut to the date.
			var realVon = von.HasValue ? von.Value.Date : DateTime.Today;
			var realBis = bis.HasValue ? bis.Value.Date : DateTime.Today;
			var zeitraum = new Zeitraum { Von = realVon, Bis = realBis };
			var zeitraeume = new List<Zeitraum> { zeitraum };
			// The key was just added, so the lookup finds it. ToList hands the caller its own
			// list.
			FilterKontenGepruefteBuchungen(buchungen, zeitraeume).TryGetValue(zeitraum, out var filteredBuchungen);
			return filteredBuchungen.ToList();
		}
		/// <summary>
		/// Drops bookings of type Buchung, sorts by evaluation or value date as the setting
		/// chooses, then visits the periods in order of Von with one shared cursor. Each period
		/// always gets an entry, which is empty when nothing falls inside.
		/// </summary>
		private Dictionary<Zeitraum, List<Buchung>> FilterKontenGepruefteBuchungen(IEnumerable<Buchung> buchungenUnsorted, IEnumerable<Zeitraum> zeitraeume)
		{
			var result = new Dictionary<Zeitraum, List<Buchung>>();
			var index = 0;
			var filtered = buchungenUnsorted.Where(b=>b.BuchungstypEnum!=BuchungsTyp.Buchung);
			var buchungen = ProgrammEinstellungen.AuswertungsdatumVerwenden ? filtered.OrderBy(b=>b.Auswertungsdatum).ToList() : filtered.OrderBy(b => b.Valuta).ToList();
			foreach (var zeitraum in zeitraeume.OrderBy(z => z.Von))
			{
				var buchungenForZeitraum = new List<Buchung>();
				var von = zeitraum.CalcVon?.Date ?? DateTime.Today;
				var bis = zeitraum.CalcBis?.Date ?? DateTime.Today;
				if (buchungen.Count!=0)
				{
					// go one step back to start next time from this position#
					if (ProgrammEinstellungen.AuswertungsdatumVerwenden)
					{
						// The cursor first moves back while the booking under it is on or after
						// von, so overlapping periods can reuse bookings. It then skips bookings
						// before von and collects the rest up to bis.
						for (var i = index; i < buchungen.Count && buchungen[index].Auswertungsdatum.Date >= von && index > 0; i--)
						{
							index--;
						}
						// find first Buchung
						for (var i = index; i < buchungen.Count && buchungen[index].Auswertungsdatum.Date < von; i++)
						{
							index++;
						}
						// add all buchungen of interval
						for (var i = index; i < buchungen.Count && buchungen[index].Auswertungsdatum.Date <= bis; i++)
						{
							buchungenForZeitraum.Add(buchungen[i]);
							index++;
						}
						// After the last booking the cursor is pulled back one, so the next period
						// starts from a valid index.
						if (index == buchungen.Count)
						{
							index--;
						}
					}
					else
					{
						// go one step back to start next time from this position
						for (var i = index; i < buchungen.Count && buchungen[index].Valuta.Date >= von && index > 0; i--)
						{
							index--;
						}
						// find first Buchung
						for (var i = index; i < buchungen.Count && buchungen[index].Valuta.Date < von; i++)
						{
							index++;
						}
						// add all buchungen of interval
						for (var i = index; i < buchungen.Count && buchungen[index].Valuta.Date <= bis; i++)
						{
							buchungenForZeitraum.Add(buchungen[i]);
							index++;
						}
						if (index == buchungen.Count)
						{
							index--;
						}
					}
				}
				result.Add(zeitraum, buchungenForZeitraum);
			}
			return result;
		}

		private static void GetBuchungenForBudget(IList<Buchung> inTimeIntervall, Budget budget, List<Buchung> buchungen)
		{
			// For each assignment, adds bookings whose first category matches. With subcategories,
			// the assigned category's trie range must contain the booking category's range:
			// assigned 10..20 contains 12..13 but not 21..22. Without them, KategorieID1 must
			// equal the assigned ID.
			var filtered = inTimeIntervall.Where(b => b.Konto?.IgnoreForBudget != true);
			foreach (var budgetZuordnung in budget.BudgetZuordnungSet)
			{

				if (budgetZuordnung.MitUnterkategorien == true)
				{
					// With EinAusVerrechnen both signs count. Otherwise income budgets take only
					// positive Betrag and all others only negative Betrag. The sign test uses
					// Betrag, while the sum uses BetragHauswaehrung.
					if (budget.EinAusVerrechnen == true)
					{
						buchungen?.AddRange(filtered.Where(b => b.Kategorie1 != null && budgetZuordnung.Kategorie.TrieCodeLeftID <= b.Kategorie1.TrieCodeLeftID
															&& budgetZuordnung.Kategorie.TrieCodeRightID >= b.Kategorie1.TrieCodeRightID));
					}
					else if (budget.TypEnum == BudgetTyp.Eingang)
					{
						buchungen?.AddRange(filtered.Where(b => b.Kategorie1 != null && budgetZuordnung.Kategorie.TrieCodeLeftID <= b.Kategorie1.TrieCodeLeftID
															&& budgetZuordnung.Kategorie.TrieCodeRightID >= b.Kategorie1.TrieCodeRightID && b.Betrag > 0));
					}
					else
					{
						buchungen?.AddRange(filtered.Where(b => b.Kategorie1 != null && budgetZuordnung.Kategorie.TrieCodeLeftID <= b.Kategorie1.TrieCodeLeftID
															&& budgetZuordnung.Kategorie.TrieCodeRightID >= b.Kategorie1.TrieCodeRightID && b.Betrag < 0));
					}
				}
				else
				{
					if (budget.EinAusVerrechnen == true)
					{
						buchungen?.AddRange(filtered.Where(b => b.KategorieID1 == budgetZuordnung.KategorieID));
					}
					else if (budget.TypEnum == BudgetTyp.Eingang)
					{
						buchungen?.AddRange(filtered.Where(b => b.KategorieID1 == budgetZuordnung.KategorieID && b.Betrag > 0));
					}
					else
					{
						buchungen?.AddRange(filtered.Where(b => b.KategorieID1 == budgetZuordnung.KategorieID && b.Betrag < 0));
					}
				}
			}
		}
		#endregion
		#region Ausgelagert
		/// <summary>
		/// Uses the same category rule as GetBuchungenForBudget, without the sign test. An
		/// assignment with subcategories whose range does not contain the category is skipped
		/// without an exact-ID check. A null category gives false.
		/// </summary>
		public bool IsKategorieInBudget(Budget budget, Kategorie auswertungBuchungKategorie)        
		{
			if (auswertungBuchungKategorie != null)
			{
				foreach (BudgetZuordnung budgetZuordnung in budget.BudgetZuordnungSet)
				{
					if (budgetZuordnung.MitUnterkategorien == true)
					{
						if (!(budgetZuordnung.Kategorie.TrieCodeLeftID <= auswertungBuchungKategorie.TrieCodeLeftID &&
							  budgetZuordnung.Kategorie.TrieCodeRightID >= auswertungBuchungKategorie.TrieCodeRightID))
						{
							continue;
						}
						return true;
					}
					if (auswertungBuchungKategorie.KategorieID == budgetZuordnung.KategorieID)
					{
						return true;
					}
				}
			}
			return false;        
		}
		#endregion
		#region Computed Properties
		public bool Exist(string bezeichnung)        
		{
			return Exist(bezeichnung, 0);        
		}
		#endregion
		#region Methods      
		/// <summary>
		/// excludeBudgetId lets a budget being edited ignore its own name.
		/// </summary>
		public bool Exist(string bezeichnung, int excludeBudgetId)
		{
			return (from b in Budgets where b.BudgetID != excludeBudgetId && b.Bezeichnung==bezeichnung  select b).Any();
		}

		public bool Delete(IEnumerable<Budget> selectedItems)
		{
			// The ToList copies let the loops delete items without changing the collections being
			// enumerated.
			foreach (var selecteditem in selectedItems.ToList())
			{
				foreach (var budgetZuordnung in selecteditem.BudgetZuordnungSet.ToList())
				{
					Zuordnungen.Delete(budgetZuordnung);
				}
				foreach (var budgetDetail in selecteditem.BudgetDetailSet.ToList())
				{
					Details.Delete(budgetDetail);
				}
				// The child assignments and details are saved before the budget itself is deleted.
				// The budget's deletion gets no Save call in this method.
				DataProviderContainer.DefaultUnitOfWork.Save();
				Budgets.Delete(selecteditem);
			}
			return true;
		}
		#endregion
		#region Helper
		/// <summary>
		/// True only for a period from exactly the SQL CE minimum to exactly Zeitraum.MaxDate.
		/// </summary>
		private bool IsZeitraumAlle(Zeitraum zeitraum)
		{
			if (zeitraum.CalcVon == DateUtils.SqlCeMinDate &&
				(zeitraum.CalcBis != null && zeitraum.CalcBis == Zeitraum.MaxDate))
			{
				return true;
			}
			return false;
		}
		#endregion
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Handlers are removed only on the explicit Dispose path. The finalizer path skips them
		/// because the objects they refer to may already be finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (Buchungen != null)
					{
						Buchungen.ObjectSetChanged -= OnBuchungenOnObjectSetChanged;
					}
					if (Kategorien != null)
					{
						Kategorien.ObjectSetChanged -= OnKategorienObjectSetChanged;
					}
					if (Details != null)
					{
						Details.ObjectSetChanged -= OnBudgetDetailsObjectSetChanged;
					}
					if (Konten != null)
					{
						Konten.ObjectSetChanged -= OnKontenOnObjectSetChanged;
					}
					ProgrammEinstellungen.Instance.PropertyChanged -= OnProgrammEinstellungen_PropertyChanged;
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Runs only when Dispose was not called, and then releases nothing.
		/// </summary>
		~BudgetModel()
		{
			Dispose(false);
		}
	}
}
