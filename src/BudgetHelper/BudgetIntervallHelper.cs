using System;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.BudgetHelper
{
	/// <summary>
	///     Helferklasse um aussagen über Budgets zu treffen. Wenn man mehrere Budgets vergleichen
	///     will geht man am besten so vor, dass man den Tag im Monat auf 1 setzt und dann mit
	///     der Hilfsklasse vergleicht
	/// </summary>
	public static class BudgetIntervallHelper
	{
		#region --- Public Methods ---
		/// <summary>
		///     Errechnet die Tage zwischen Anfang und Ende eines Intervalls
		/// </summary>
		/// <param name="startDate">Start des Datums</param>
		/// <param name="intervall">Das betrachtete Intervall</param>
		/// <returns></returns>
		public static int GetDays(DateTime startDate, DateTime endDate, BudgetIntervall intervall)
		{
			// Inclusive day count from startDate to the earlier of endDate and the interval end.
			// Example with Monat: 10 March to an endDate of 20 April, interval end 31 March, gives
			// 21 + 1 = 22 days.
			return (int)(DateUtils.GetMinDate(endDate, GetEndOfIntervall(startDate, intervall)) - startDate).TotalDays + 1;
		}

		/// <summary>
		///     Berechnet die Monate  im Intervall.
		/// </summary>
		/// <param name="intervall">Das betrachtete Intervall</param>
		/// <returns></returns>
		public static int GetMonthsOfIntervall(BudgetIntervall intervall)
		{
			// Woche has no month count and falls through to default, returning 1, just like
			// unknown values.
			switch (intervall)
			{
				case BudgetIntervall.Monat:
					return 1;
				case BudgetIntervall.ZweiMonat:
					return 2;
				case BudgetIntervall.Quartal:
					return 3;
				case BudgetIntervall.Halbjahr:
					return 6;
				case BudgetIntervall.Jahr:
					return 12;
				case BudgetIntervall.ZweiJahr:
					return 24;
				default:
					return 1;
			}
		}

		/// <summary>
		///     Gibt den Startpunkt  innerhalb eines Intervalls zurück.
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <returns>Startpunkt  innerhalb eines Intervalls</returns>
		public static DateTime GetFirstOfIntervall(DateTime date, BudgetIntervall intervall)
		{
			return GetFirstOfIntervall(date, intervall, null);
		}

		/// <summary>
		///     Gibt den Startpunkt  innerhalb eines Intervalls zurück.
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <param name="intervallStartDate">Der Beginn des Intervalls</param>
		/// <returns>Startpunkt  innerhalb eines Intervalls</returns>
		public static DateTime GetFirstOfIntervall(DateTime date, BudgetIntervall intervall, DateTime? intervallStartDate)
		{
			switch (intervall)
			{
				case BudgetIntervall.Woche:
					return DateUtils.GetWeekStart(date);
				case BudgetIntervall.Monat:
					return DateUtils.GetMonthStart(date);
				case BudgetIntervall.ZweiMonat:
					// With a start date the two-month grid is anchored at that date's month rather
					// than at a fixed calendar grid. Example: start 15 Jan, date 20 Jun steps to
					// 15 Mar, then to 15 May, and returns 1 May.
					if (intervallStartDate != null)
					{
						// Stepping compares whole months and stops once the start's month lies within
						// two months of date's month; a start after date is never moved back and is
						// returned as it stands.
						while (DateUtils.GetMonthStart(intervallStartDate.Value) <= date.AddMonths(-2))
						{
							intervallStartDate = intervallStartDate.Value.AddMonths(2);
						}

						return DateUtils.GetMonthStart(new DateTime(intervallStartDate.Value.Year, intervallStartDate.Value.Month, 1));
					}
					return DateUtils.GetTwoMonthsStart(date);
				case BudgetIntervall.Quartal:
					return DateUtils.GetQuaterStart(date);
				case BudgetIntervall.Halbjahr:
					return DateUtils.GetHalfyearStart(date);
				case BudgetIntervall.Jahr:
					return DateUtils.GetYearStart(date);
				case BudgetIntervall.ZweiJahr:
					// Two-year periods keep the year parity of the start date, but the month is
					// taken from date, not from the start. Stepping compares whole years.
					if (intervallStartDate != null)
					{
						while (DateUtils.GetYearStart(intervallStartDate.Value) <= date.AddYears(-2))
						{
							intervallStartDate = intervallStartDate.Value.AddYears(2);
						}

						// GetYearStart then returns 1 January of the stepped year. Example: start
						// 2019, date 2022 steps to 2021 and gives 1 Jan 2021.
						return DateUtils.GetYearStart(new DateTime(intervallStartDate.Value.Year, date.Month, 1));
					}
					return DateUtils.GetYearStart(date);
				default:
					throw new InvalidEnumValueException("intervall", (int)intervall, typeof(BudgetIntervall));
			}
		}

		/// <summary>
		///     Berechnet den letzten Tag des Intervalls ausgehend vom übergebenen Datum
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <returns>Das Enddatum vom Intervall</returns>
		public static DateTime GetEndOfIntervall(DateTime date, BudgetIntervall intervall)
		{
			return GetEndOfIntervall(date, intervall, null);
		}

		/// <summary>
		///     Berechnet den letzten Tag des Intervalls ausgehend vom übergebenen Datum
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <param name="intervallStartDate">Der Beginn des Intervalls</param>
		/// <returns>Das Enddatum vom Intervall</returns>
		public static DateTime GetEndOfIntervall(DateTime date, BudgetIntervall intervall, DateTime? intervallStartDate)
		{
			return GetNextDate(date, intervall, intervallStartDate).AddDays(-1);
		}

		/// <summary>
		///     Berechnet den nächsten Startzeitpunkt des Intervalls
		///     Schwierigkeit: Es muss der Start gefunden werden bevor ein Intevall hinzugefügt wird!
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <returns>Das Anfangsdatum des nächsten Intervalls</returns>
		public static DateTime GetNextDate(DateTime date, BudgetIntervall intervall)
		{
			return GetNextDate(date, intervall, null);
		}

		/// <summary>
		///     Berechnet den nächsten Startzeitpunkt des Intervalls
		///     Schwierigkeit: Es muss der Start gefunden werden bevor ein Intevall hinzugefügt wird!
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <param name="intervallStartDate">Der Beginn des Intervalls</param>
		/// <returns>Das Anfangsdatum des nächsten Intervalls</returns>
		public static DateTime GetNextDate(DateTime date, BudgetIntervall intervall, DateTime? intervallStartDate)
		{
			// The date has to be snapped to the start of its interval first, otherwise adding a
			// period from a mid-period date would overshoot the next start.
			date = GetFirstOfIntervall(date, intervall, intervallStartDate);

			try
			{
				switch (intervall)
				{
					case BudgetIntervall.Woche:
						return date.AddDays(7);

					case BudgetIntervall.Monat:
						return date.AddMonths(1);

					case BudgetIntervall.ZweiMonat:
						return date.AddMonths(2);

					case BudgetIntervall.Quartal:
						return date.AddMonths(3);

					case BudgetIntervall.Halbjahr:
						return date.AddMonths(6);

					case BudgetIntervall.Jahr:
						return date.AddYears(1);

					case BudgetIntervall.ZweiJahr:
						return date.AddYears(2);

					default:
						throw new InvalidEnumValueException("intervall", (int)intervall, typeof(BudgetIntervall));
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				// If adding the period would pass DateTime.MaxValue, the current interval start is
				// returned, so the interval end becomes the day before it and GetIntervallsDays
				// can be 0.
				return date;
			}
		}

		/// <summary>
		///     Errechnet die Anzahl der Tage im betrachtetern Intervall
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <returns></returns>
		public static int GetIntervallsDays(DateTime date, BudgetIntervall intervall)
		{
			return GetIntervallsDays(date, intervall, null);
		}

		/// <summary>
		///     Errechnet die Anzahl der Tage im betrachtetern Intervall
		/// </summary>
		/// <param name="date">Das Datum</param>
		/// <param name="intervall">Das betrachtete Budgetintervall</param>
		/// <param name="intervallStartDate">Der Beginn des Intervalls</param>
		/// <returns></returns>
		public static int GetIntervallsDays(DateTime date, BudgetIntervall intervall, DateTime? intervallStartDate)
		{
			// Both ends are computed with the same intervallStartDate, so anchored periods stay
			// consistent with each other.
			DateTime start = GetFirstOfIntervall(date, intervall, intervallStartDate);
            DateTime ende = GetEndOfIntervall(date, intervall, intervallStartDate);

			// Inclusive count; for example Monat in February of a leap year gives 29.
			return (int)(ende - start).TotalDays + 1;
		}

		#endregion
	}
}
