/*
 * Builds budget forecast entries. For each budget marked for the forecast, it splits the time from
 * today up to the forecast end date into periods of the budget's interval. For each period it
 * compares the budgeted amount with what has been booked and emits remaining-amount entries on one
 * shared synthetic budget account. UpdateData stores these entries in WorkerCache under that
 * account, and GetBuchungen, IsValid and PrepareData later read them back through the same
 * single-account key. UnitOfWorkRegister creates Model and must run before UpdateData, and
 * committed changes to accounts, budgets, budget details or appointments invalidate the cache.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.BudgetHelper;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.BusinessLogik;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;

#endregion

namespace Rendazo.DalraNex.Services.Prognose {
  /// <summary>
  /// Owns Model: UnitOfWorkUnregister and Dispose(true) can both dispose it, and the
  /// null-conditional calls tolerate it already being null.
  /// </summary>
  public class PrognoseWorkerBudgetPrognose: PrognoseWorker, IDisposable {
    private bool _disposedValue;
    /// <summary>
    /// Static, so every instance of this worker shares one budget account object once it has been
    /// created.
    /// </summary>
    private static Konto _budgetKonto;

    public BudgetModel Model { get; private set; }

    /// <summary>
    /// Created lazily on first access and then reused, so the store and lookups in the cache use
    /// the same account object; the house currency is read from IWaehrungsCache only at that first
    /// access.
    /// </summary>
    public static Konto BudgetKonto =>
      _budgetKonto ?? ( _budgetKonto = new Konto {
                          Kontoname = "", KontoAktiv = true, Waehrung = DataProviderContainer
                                                                         .Resolve<IWaehrungsCache>()
                                                                         .Hauswaehrung, Kontotyp = new Kontotyp {
                                                                                                     KontotypID = 999
                                                                                                   }
                        } );

    /// <summary>
    /// The konten argument is not used; results are always stored under the single BudgetKonto,
    /// which is the same key that GetBuchungen and IsValid query.
    /// </summary>
    protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen) {
      var buchungList = CreateBuchungen(untilDate, collectedBuchungen, Model);
      WorkerCache.Store(buchungList,
                         new List<Konto> {
                                           BudgetKonto
                                         },
                         untilDate, PrognoseBuchungType,
                         PrognoseBuchungType.Undefined);
    }

    /// <summary>
    /// Only budgets whose PrognoseBeruecksichtigen is true are processed, and a null value counts
    /// as false. Per period, CreateBudgetBuchung yields two entries, and each one is kept only if
    /// its sign matches the budget type. For example, -300 on an Ausgabe budget is kept, but +50 on
    /// it is dropped. Zero amounts, and budgets of any other type, add nothing.
    /// </summary>
    private IList<IAuswertungBuchung> CreateBuchungen(DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen, BudgetModel model) {
      var budgetBuchungenList = new List<IAuswertungBuchung>();

      var buchungenList = model.GetFilterBuchungenForPrognose();

      // filtern
      foreach(var budget in model.Budgets.ToList().Where(bu => bu.PrognoseBeruecksichtigen.GetValueOrDefault())) {
        // Periods start from DateTime.Today through the overload below, so the result depends on
        // the current date.
        var timeIntervals = GetTimeIntervalsForBudgets(budget, untilDate);

        var buchungenInTimeInterval =
          model.FilterBuchungen(buchungenList, timeIntervals);

        // corrected each intervall
        foreach(var budgetPrgnoseTimeframe in timeIntervals) {
          // If the grouping holds no bookings for this period, TryGetValue leaves the list null,
          // and that null is passed on to CreateBudgetBuchung.
          buchungenInTimeInterval.TryGetValue(budgetPrgnoseTimeframe,
                                               out var buchungenInTimeInteravll);

          // substract values from buchungen that are allready in the prognose if the buchungstype was edited
          var buchungenToSubstract = GetBUchungenFromPrognose(collectedBuchungen, model, budget);

          foreach(var budgetBuchung in CreateBudgetBuchung(budget, budgetPrgnoseTimeframe,
                                                            buchungenInTimeInteravll, buchungenToSubstract,
                                                            Model)) {
            if(budgetBuchung.Betrag < 0 && budget.TypEnum == BudgetTyp.Ausgabe) {
              budgetBuchungenList.Add(budgetBuchung);
            }

            if(budgetBuchung.Betrag > 0 && budget.TypEnum == BudgetTyp.Einnahme) {
              budgetBuchungenList.Add(budgetBuchung);
            }
          }
        }
      }

      return budgetBuchungenList;
    }

    /// <summary>
    /// Returns exactly two entries, both starting at budgetiert minus gebucht. The first keeps
    /// WithPrognose true and has every forecast booking in the period subtracted. The second has
    /// WithPrognose false and has only bookings tied to a non-planning Termin subtracted. Von and
    /// Bis must both have values, because .Value throws InvalidOperationException otherwise.
    /// </summary>
    internal IEnumerable<IAuswertungBuchung> CreateBudgetBuchung(Budget budget, Zeitraum budgetPrgnoseTimeframe, List<Buchung> buchungenInTimeInteravll, IEnumerable<IPrognoseBuchung> buchungenToSubstract, BudgetModel model) {
      var budgetBuchungen = new List<IAuswertungBuchung>();

      if(budget == null) {
        throw new ArgumentNullException(nameof(budget));
      }

      if(budgetPrgnoseTimeframe == null) {
        throw new ArgumentNullException(nameof(budgetPrgnoseTimeframe));
      }

      if(buchungenToSubstract == null) {
        throw new ArgumentNullException(nameof(buchungenToSubstract));
      }

      if(model == null) {
        throw new ArgumentNullException(nameof(model));
      }

      // The mask built here always contains VonAngelegteBudgets, so the flag test passed to
      // CalcBudgetiert always evaluates to true.
      var filterEnums = new List<BudgetFilterEnum> {
                                                    BudgetFilterEnum.Budgetfixe, BudgetFilterEnum.VonAngelegteBudgets
                                                  };

      var combinedFilter = BudgetFilterEnum.Undefined;

      foreach(var budgetFilterEnum in filterEnums) {
        combinedFilter |= budgetFilterEnum;
      }

      // Note the argument order: the period end (Bis) is passed before the period start (Von).
      var budgetiert = model.CalcBudgetiert(budget, (combinedFilter & BudgetFilterEnum.VonAngelegteBudgets) ==
                                                    BudgetFilterEnum.VonAngelegteBudgets,
                                             budgetPrgnoseTimeframe.Bis.Value,
                                             budgetPrgnoseTimeframe.Von.Value
                                            );

      // An empty list is supplied as the third argument, so only the bookings of this period feed
      // into gebucht.
      var gebucht = model.CalcGebuchtAsDecimal(budget, buchungenInTimeInteravll,
                                                new List<Buchung>());
      var buchungBudgetUnrelevant = NewBudgetBuchung(budget, budgetPrgnoseTimeframe, budgetiert, gebucht);

      // Bug 21428 - die Prognose gibt bei einem uberzogenen Alltagsbudget einen zu hohen Wert aus
      var buchungBudgetRelevant = NewBudgetBuchung(budget, budgetPrgnoseTimeframe, budgetiert, gebucht);

      // darf nicht zur prognose hinzugefügt werden.
      buchungBudgetRelevant.WithPrognose = false;

      foreach(var prognoseBuchung in buchungenToSubstract) {
        // Both bounds are inclusive. If Valuta is null, the lifted comparisons yield false and the
        // booking is skipped. Because Bis is a date at midnight, a Valuta later in the day on the
        // last day of the period falls outside.
        if(prognoseBuchung.AuswertungBuchung.Valuta >= budgetPrgnoseTimeframe.Von &&
            prognoseBuchung.AuswertungBuchung.Valuta <= budgetPrgnoseTimeframe.Bis) {
          // The house-currency amount is subtracted from both Betrag and BetragHauswaehrung, and a
          // null amount counts as 0. For example, a remaining amount of 300 minus a forecast
          // booking of 120 gives 180.
          buchungBudgetUnrelevant.Betrag -= prognoseBuchung.BetragHauswaehrung.GetValueOrDefault();
          buchungBudgetUnrelevant.BetragHauswaehrung -= prognoseBuchung.BetragHauswaehrung.GetValueOrDefault();
          // The ?. chain is null when the booking or its Termin is missing. Such bookings, and
          // planning bookings, reduce only the first entry and not the second.
          if(prognoseBuchung.AuswertungBuchung?.Termin?.IstPlanungsbuchung != null &&
              !prognoseBuchung.AuswertungBuchung.Termin.IstPlanungsbuchung) {
            buchungBudgetRelevant.Betrag -= prognoseBuchung.BetragHauswaehrung.GetValueOrDefault();
            buchungBudgetRelevant.BetragHauswaehrung -= prognoseBuchung.BetragHauswaehrung.GetValueOrDefault();
          }
        }
      }

      // The order matters to callers only through the sign filter in CreateBuchungen; both entries
      // reach the result list under the same rule.
      budgetBuchungen.Add(buchungBudgetUnrelevant);
      budgetBuchungen.Add(buchungBudgetRelevant);

      return budgetBuchungen;
    }

    /// <summary>
    /// Amounts are budgetiert minus gebucht. For example, budgetiert 500 and gebucht 200 give 300.
    /// Kategorie1 is set only when the budget has exactly one assignment; with zero or several
    /// assignments it is left unset.
    /// </summary>
    private static BudgetBuchung NewBudgetBuchung(Budget budget, Zeitraum budgetPrgnoseTimeframe, decimal budgetiert, decimal gebucht) {
      var budgetZuordnungList = budget.BudgetZuordnungSet;
      var bb = new BudgetBuchung();
      bb.WithPrognose = true;
      bb.Empfaenger = "Budget";
      bb.Verwendungszweck = budget.Bezeichnung;
      bb.Konto = BudgetKonto;

      if(budgetZuordnungList.Count == 1) {
        bb.Kategorie1 = budgetZuordnungList.First().Kategorie;
      }

      bb.Betrag = budgetiert - gebucht;
      bb.BetragHauswaehrung = budgetiert - gebucht;
      bb.Buchungstyp = 7;
      bb.PrognoseType = PrognoseBuchungType.BudgetPrognose;
      bb.Budget = budget;
      bb.Art = AuswertungBuchungsArt.Unbekannt;

      // The entry is dated on the last day of the period, and both Buchungsdatum and Valuta stay
      // unset when Bis is null.
      if(budgetPrgnoseTimeframe.Bis != null) {
        bb.Buchungsdatum = budgetPrgnoseTimeframe.Bis.Value.Date;
        bb.Valuta = bb.Buchungsdatum;
      }

      return bb;
    }

    /// <summary>
    /// Keeps a forecast booking when its Kategorie1 belongs to the budget according to the model.
    /// The ! operator only silences the nullable warning and adds no runtime check.
    /// </summary>
    private IEnumerable<IPrognoseBuchung> GetBUchungenFromPrognose(IEnumerable<IPrognoseBuchung> collectedBuchungen,
                                                                    BudgetModel model, Budget budget) {
      var substractBuchungen = new List<IPrognoseBuchung>();

      foreach(var prognoseBuchung in collectedBuchungen) {
        if(model.IsKategorieInBudget(budget, prognoseBuchung.AuswertungBuchung!.Kategorie1)) {
          substractBuchungen.Add(prognoseBuchung);
        }
      }

      return substractBuchungen;
    }

    public IEnumerable<Zeitraum> GetTimeIntervalsForBudgets(Budget budget, DateTime endDate) {
      return GetTimeIntervalsForBudgets(budget, endDate, DateTime.Today);
    }

    /// <summary>
    /// The first period is the one containing startDate, including any part of it before that date.
    /// Each loop step moves the period end forward by one interval, and the loop stops once a
    /// period would start after endDate. If endDate lies before the first period's start, or the
    /// interval value has no case here, the list is empty.
    /// </summary>
    public IEnumerable<Zeitraum> GetTimeIntervalsForBudgets(Budget budget, DateTime endDate, DateTime startDate) {
      var Zeitraeume = new List<Zeitraum>();

      var startDateTime = startDate;

      switch(budget.IntervallEnum) {
        case BudgetIntervall.Woechentlich: {
          var endWeekDate = DateUtils.GetWeekEnd(startDateTime).Date;

          while(DateUtils.GetWeekStart(endWeekDate) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetWeekStart(endWeekDate), Bis = endWeekDate
                                        });

            // After adding the step, the end function is applied again, so the end stays anchored
            // even when date arithmetic clamps day numbers. For example, 31 Jan plus one month
            // gives 28 Feb.
            endWeekDate = DateUtils.GetWeekEnd(endWeekDate.AddDays(7)).Date;
          }

          break;
        }
        case BudgetIntervall.Monatlich: {
          var endMonthDateTime = DateUtils.GetMonthEnd(startDateTime).Date;

          while(DateUtils.GetMonthStart(endMonthDateTime) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetMonthStart(endMonthDateTime), Bis = endMonthDateTime
                                        });
            // As in the weekly case, re-taking the month end after AddMonths keeps the end from
            // drifting. A 30 Apr end plus one month gives 30 May, which is then re-anchored.
            endMonthDateTime = DateUtils.GetMonthEnd(endMonthDateTime.AddMonths(1)).Date;
          }

          break;
        }
        case BudgetIntervall.ZweiMonatlich: {
          var endTwoMonthDate = DateUtils.GetTwoMonthsEnd(startDateTime).Date;

          while(DateUtils.GetTwoMonthsStart(endTwoMonthDate) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetTwoMonthsStart(endTwoMonthDate),
                                          Bis = endTwoMonthDate
                                        });
            endTwoMonthDate = DateUtils.GetTwoMonthsEnd(endTwoMonthDate.AddMonths(2)).Date;
          }

          break;
        }
        case BudgetIntervall.Vierteljährlich: {
          var endQuaterDate = DateUtils.GetQuaterEnd(startDateTime).Date;

          while(DateUtils.GetQuaterStart(endQuaterDate) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetQuaterStart(endQuaterDate), Bis = endQuaterDate
                                        });
            endQuaterDate = DateUtils.GetQuaterEnd(endQuaterDate.AddMonths(3)).Date;
          }

          break;
        }
        case BudgetIntervall.Halbjährlich: {
          var endHalfyearDate = DateUtils.GetHalfyearEnd(startDateTime).Date;

          while(DateUtils.GetHalfyearStart(endHalfyearDate) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetHalfyearStart(endHalfyearDate),
                                          Bis = endHalfyearDate
                                        });
            endHalfyearDate = DateUtils.GetHalfyearEnd(endHalfyearDate.AddMonths(6)).Date;
          }

          break;
        }
        case BudgetIntervall.Jährlich: {
          var endYearDateTime = DateUtils.GetYearEnd(startDateTime).Date;

          while(DateUtils.GetYearStart(endYearDateTime) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetYearStart(endYearDateTime), Bis = endYearDateTime
                                        });
            endYearDateTime = DateUtils.GetYearEnd(endYearDateTime.AddYears(1)).Date;
          }

          break;
        }
        case BudgetIntervall.ZweiJährlich: {
          var endTwoYearDateTime = DateUtils.GetTwoYearsEnd(startDateTime).Date;

          while(DateUtils.GetTwoYearsStart(endTwoYearDateTime) <= endDate) {
            Zeitraeume.Add(new Zeitraum {
                                          Von = DateUtils.GetTwoYearsStart(endTwoYearDateTime),
                                          Bis = endTwoYearDateTime
                                        });
            endTwoYearDateTime = DateUtils.GetTwoYearsEnd(endTwoYearDateTime.AddYears(2)).Date;
          }

          break;
        }
      }

      return Zeitraeume;
    }

    /// <summary>
    /// The foreach casts each item to BudgetBuchung, so any other IAuswertungBuchung in the list
    /// throws InvalidCastException. The budget is kept as Marker, and each entry is created without
    /// a warning.
    /// </summary>
    protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter) {
      var prognoseBuchungList = new List<IPrognoseBuchung>();

      if(!buchungen.Any()) {
        return prognoseBuchungList;
      }

      foreach(BudgetBuchung buchung in buchungen) {
        var prognoseBuchung = new PrognoseBuchung {
                                                    AuswertungBuchung = buchung,
                                                    Marker = buchung.Budget,
                                                    PrognoseBuchungType = PrognoseBuchungType,
                                                    ParentID = 0,
                                                    ShowWarning = false,
                                                    WarningTooltip = ""
                                                  };

        prognoseBuchungList.Add(prognoseBuchung);
      }

      return prognoseBuchungList;
    }

    /// <summary>
    /// The konten argument is ignored, and the cache is read with the same single-account key used
    /// when storing.
    /// </summary>
    protected override IList<IAuswertungBuchung> GetBuchungen(IList<IPrognoseKonto> konten, DateTime untilDate) {
      return WorkerCache.GetCachedData(new List<IPrognoseKonto> {
                                                                  BudgetKonto
                                                                },
                                        untilDate).ToList();
    }

    /// <summary>
    /// Validity is checked against the same single-account key, independent of the accounts
    /// requested.
    /// </summary>
    protected override bool IsValid(IList<IPrognoseKonto> konten, DateTime untilDate) {
      return WorkerCache.IsValid(new List<IPrognoseKonto> {
                                                            BudgetKonto
                                                          },
                                  untilDate);
    }

    /// <summary>
    /// Always reports data as available, whatever accounts are passed in.
    /// </summary>
    public override bool AnyDataAvailable(IList<IPrognoseKonto> konten) {
      return true;
    }

    protected override PrognoseBuchungType ProvidePrognoseBuchungType() {
      return PrognoseBuchungType.BudgetPrognose;
    }

    /// <summary>
    /// Subscribes to four repositories and then creates a new BudgetModel. That model is needed by
    /// UpdateData, which runs through CreateBuchungen.
    /// </summary>
    protected override void UnitOfWorkRegister() {
      base.UnitOfWorkRegister();
      UnitOfWork.GetRepository<Konto>().ObjectSetChanged      += OnObjectSetChanged;
      UnitOfWork.GetRepository<Budget>().ObjectSetChanged     += OnObjectSetChanged;
      UnitOfWork.GetRepository<BudgetDetail>().ObjectSetChanged += OnObjectSetChanged;
      UnitOfWork.GetRepository<Termin>().ObjectSetChanged     += OnObjectSetChanged;
      Model = new BudgetModel();
    }

    /// <summary>
    /// Unsubscribes from the same four repositories, then disposes and clears Model before the base
    /// unregister runs.
    /// </summary>
    protected override void UnitOfWorkUnregister() {
      UnitOfWork.GetRepository<Konto>().ObjectSetChanged      -= OnObjectSetChanged;
      UnitOfWork.GetRepository<Budget>().ObjectSetChanged     -= OnObjectSetChanged;
      UnitOfWork.GetRepository<BudgetDetail>().ObjectSetChanged -= OnObjectSetChanged;
      UnitOfWork.GetRepository<Termin>().ObjectSetChanged     -= OnObjectSetChanged;
      Model?.Dispose();
      Model = null;
      base.UnitOfWorkUnregister();
    }

    /// <summary>
    /// Only committed changes invalidate the cache; every other change type is ignored.
    /// </summary>
    private void OnObjectSetChanged(object sender, ObjectSetChangedEventArgs objectSetChangedEventArgs) {
      if(objectSetChangedEventArgs.ObjectSetChangedType != ObjectSetChangedTypes.Commited) {
        return;
      }

      InvalidateCache();
    }

    /// <summary>
    /// The flag makes repeated calls no-ops. Model is disposed only on the explicit path; when
    /// called from the finalizer, only the flag is set.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if(_disposedValue) {
        return;
      }

      if(disposing) {
        Model?.Dispose();
      }

      _disposedValue = true;
    }

    ~PrognoseWorkerBudgetPrognose() {
      Dispose(false);
    }

    public void Dispose() {
      // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" weiter oben ein.
      Dispose(true);
      // The finalizer does nothing beyond setting the flag, so after an explicit Dispose it is
      // suppressed.
      GC.SuppressFinalize(this);
    }
  }
}
