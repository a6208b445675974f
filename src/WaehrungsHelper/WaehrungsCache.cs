/*
 * Keeps currencies and their exchange rates in memory for a unit of work and turns reads, writes
 * and rate downloads into change events. Assigning UnitOfWork hooks the currency and rate
 * repositories, bulk-loads currencies with per-currency rate counts, and supplies rate rows on
 * demand through the load event of the Waehrungen collection. Rate changes go through
 * DoKurseChanged, which marks the data as changed and either raises KurseChangedEvent at once or,
 * while a KurseChangedLock is held, collects them. The rate repository's save and cancel
 * notifications reset the changed flag or reload everything. AktualisiereWaehrungen holds that
 * lock for a whole download, so listeners get one batch per action when it finishes.
 */
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base;
using Rendazo.DalraNex.Services.Base.Interfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using LT5Banking.Interface;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.LetsTrade.Contracts;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
  public class WaehrungsCache : IWaehrungsCache, IWaehrungsInfo, ISimpleWaehrungsCache, IWaehrungsCacheExt
  {
    #region Nachrichten

    public event EventHandler<MaxProgressEventArgs> ReportMaxProgress;

    /// <summary>
    /// Sent once by AktualisiereWaehrungen with the number of currencies it will process, before
    /// any progress step.
    /// </summary>
    public void RaiseReportMaxProgress(int max)
    {
      if (ReportMaxProgress != null)
        ReportMaxProgress(this, new MaxProgressEventArgs { Max = max });
    }

    public event EventHandler<EventArgs> ReportProgress;

    /// <summary>
    /// Sent once per processed currency, also when its download failed, so the step count matches
    /// the reported maximum.
    /// </summary>
    public void RaiseReportProgress()
    {
      if (ReportProgress != null)
        ReportProgress(this, new EventArgs());
    }

    #endregion

    #region Variablen

    /// <summary>
    /// Guards against subscribing to LoadKursDatenEvent twice, because InitFromDb runs again after
    /// a cancel and after a home-currency change.
    /// </summary>
    private bool _loadEventSet;
    private readonly Waehrungen _waehrungen;
    private IEntityRepository<Waehrung> _waehrungRepository;
    private IEntityRepository<WaehrungKur> _kursRepository;
    /// <summary>
    /// Set by every rate change through DoKurseChanged and by Add(Waehrung); cleared by a save or a
    /// reload. A cancel reloads only when it is set, and UnlockKurseChanged raises collected events
    /// only when it is set.
    /// </summary>
    private bool _dataChanged;
    private readonly RendazoWeakDelegate<EventHandler<EventArgs>> _weakHauswaehrungChanged =
      new RendazoWeakDelegate<EventHandler<EventArgs>>();
    private readonly RendazoWeakDelegate<WaehrungsCacheKurseChangedEventHandler> _weakKurseChanged =
      new RendazoWeakDelegate<WaehrungsCacheKurseChangedEventHandler>();

    /// <summary>
    /// Non-null only between LockKurseChanged and UnlockKurseChanged; while set, DoKurseChanged
    /// stores actions here instead of raising the event.
    /// </summary>
    private KurseChangedLock _kurseChangedLock;

    #endregion
    #region Event Sperren (KurseChangedLock)

    private void LockKurseChanged()
    {
      // Only one lock may exist at a time; a second call while locked throws instead of replacing
      // the collected actions.
      if (_kurseChangedLock != null)
        throw new ArgumentException("LockKurseChanged: kann nicht verschachtelt aufgerufen werden");
      _kurseChangedLock = new KurseChangedLock();
    }

    /// <summary>
    /// Hebt alle gespeicherten KurseChanged-Events auf
    /// </summary>
    private void UnlockKurseChanged()
    {
      if (_kurseChangedLock == null)
        return;
      // The field is cleared before the stored actions are replayed, so DoKurseChanged raises them
      // instead of storing them in the same lock again. If a save cleared _dataChanged while the
      // lock was held, the collected actions are dropped.
      var tempLock = _kurseChangedLock;
      _kurseChangedLock = null;
      if (_dataChanged)
        tempLock.CallEvent(DoKurseChanged);
    }

    private void DoKurseChanged(KursAction action, IEnumerable<WaehrungKur> kursListe)
    {
      // The change flag is set even while locked, so a later cancel still reloads from the
      // database.
      NotifyChanged();
      if (_kurseChangedLock != null)
      {
        _kurseChangedLock.Remember(action, kursListe);
        return;
      }
      var handler = _weakKurseChanged.Target;
      if (handler != null)
      {
        // A failing listener is logged and does not stop the rate change that raised the event.
        try
        {
          handler(this, new WaehrungsCacheKurseChangedEventArgs(action, kursListe));
        }
        catch (Exception ex)
        {
          DefaultLogging.Log(ex);
        }
      }
    }

    /// <summary>
    /// Sperren-Verwaltungsklasse
    /// </summary>
    private class KurseChangedLock
    {
      private readonly List<WaehrungKur> _deleteList = new List<WaehrungKur>();
      private readonly List<WaehrungKur> _addList = new List<WaehrungKur>();
      private readonly List<WaehrungKur> _changeList = new List<WaehrungKur>();

      /// <summary>
      /// Actions of the same kind accumulate across calls; each list keeps its order of arrival and
      /// may contain the same rate more than once.
      /// </summary>
      internal void Remember(KursAction action, IEnumerable<WaehrungKur> kursListe)
      {
        switch (action)
        {
          case KursAction.Add:
            _addList.AddRange(kursListe);
            break;
          case KursAction.Delete:
            _deleteList.AddRange(kursListe);
            break;
          case KursAction.Change:
            _changeList.AddRange(kursListe);
            break;
          default:
            // Enumeration unbekannt 
            throw new ArgumentOutOfRangeException("action");
        }
      }

      /// <summary>
      /// Replays in the fixed order Add, Delete, Change, whatever order the actions came in, and
      /// skips empty lists, so each kind is raised at most once.
      /// </summary>
      internal void CallEvent(Action<KursAction, IEnumerable<WaehrungKur>> doKurseChanged)
      {
        if (_addList.Any())
          doKurseChanged(KursAction.Add, _addList);
        if (_deleteList.Any())
          doKurseChanged(KursAction.Delete, _deleteList);
        if (_changeList.Any())
          doKurseChanged(KursAction.Change, _changeList);
      }
    }

    #endregion
    #region Methoden

    #region Lifecycle

    /// <summary>
    /// Repositories stay null until UnitOfWork is assigned; until then the cache works purely in
    /// memory.
    /// </summary>
    public WaehrungsCache()
    {
      _waehrungen = new Waehrungen();
      _loadEventSet = false;
      _kursRepository = null;
      _waehrungRepository = null;
    }

    #endregion
    #region Kurse

    private WaehrungKur CreateKurs()
    {
      WaehrungKur result;
      // With a repository the new entity is registered there, so the next save of the unit of work
      // writes it.
      if (_kursRepository != null)
      {
        result = _kursRepository.CreateObject();
        _kursRepository.Add(result);
      }
      else
        // Fallback: imitate a valid, unsaved entity
        result = new WaehrungKur();
      return result;
    }

    private void NotifyCancelled()
    {
      // Reloading from the database discards all in-memory changes since the last save; without
      // changes nothing is reloaded.
      if (_dataChanged)
        InitFromDb();
    }

    private void NotifySaved()
    {
      _dataChanged = false;
    }

    private void NotifyChanged()
    {
      _dataChanged = true;
    }

    public void Add(Waehrung waehrung)
    {
      // Adding a currency marks the data changed but raises no rate event.
      _waehrungen.Add(waehrung);

      NotifyChanged();
    }

    public void Add(WaehrungKur kurs)
    {
      _waehrungen.Add(kurs);
      DoKurseChanged(KursAction.Add, new List<WaehrungKur> { kurs });
    }

    public void Clear()
    {
      // Empties only the in-memory collection; repositories, the change flag and the load-event
      // subscription stay as they are.
      _waehrungen?.Clear();
    }
    public IEnumerable<Waehrung> GetUsedCurrencies()
    {
      return GetUsedCurrencies(false);
    }

    /// <summary>
    /// Liefert die verwendeten Währungen
    /// </summary>
    public IEnumerable<Waehrung> GetUsedCurrencies(bool includeHauswaehrung)
    {
      // Without a unit of work both sources are empty lists, so no currency counts as used and the
      // result is empty.
      var konten = GetKonten();
      var wertpapiere = GetWertpapiere();
        var verwendeteWaehrungsKuerzel = konten.Where(k => k.Waehrung != null).Select(y => y.Waehrung.Kuerzel).Distinct().ToList();
      // Accounts contribute the code of their currency object, securities their currency code
      // directly; duplicates across both lists are harmless because the result is only probed with
      // Contains.
      verwendeteWaehrungsKuerzel.AddRange(wertpapiere.Select(w => w.Waehrung).Distinct().ToList());
      
      // HausWaehrung != true treats a null flag as "not home currency"; the points-account code is
      // excluded in both branches.
      return includeHauswaehrung
        ? Waehrungen.Where(w => w.Kuerzel != DalraNexKonstanten.PUNKTEKONTO_KUERZEL && verwendeteWaehrungsKuerzel.Contains(w.Kuerzel))
        : Waehrungen.Where(w => w.HausWaehrung != true && w.Kuerzel != DalraNexKonstanten.PUNKTEKONTO_KUERZEL && verwendeteWaehrungsKuerzel.Contains(w.Kuerzel));
    }

    public virtual IEnumerable<Konto> GetKonten()
    {
      return UnitOfWork != null ? UnitOfWork.GetRepository<Konto>().GetAll() : new List<Konto>();
    }

    public virtual IEnumerable<Wertpapier> GetWertpapiere()
    {
      return UnitOfWork != null ? UnitOfWork.GetRepository<Wertpapier>().GetAll() : new List<Wertpapier>();
    }

    public bool AktualisiereWaehrungen(bool nurVerwendete)
    {
      var anzahlKurs = 0;
      var anzahlWaehrungen = 0;
      return AktualisiereWaehrungen(nurVerwendete, out anzahlWaehrungen, out anzahlKurs);
    }

    public bool AktualisiereWaehrungen(bool nurVerwendete, out int anzahlWaehrungen, out int anzahlKurse)
    {
      anzahlKurse = 0;
      anzahlWaehrungen = 0;
      // The lock is taken before the try, so a nested call throws to the caller and leaves the
      // running lock intact.
      LockKurseChanged();
      try
      {
        var hbAdapter = LetsTradeApp.Instance.GetAdapter();
        if (hbAdapter == null)
          return false;
        IEnumerable<Waehrung> waehrungen = nurVerwendete ? GetUsedCurrencies() : GetAllCurrencies();
        // If no currency is marked as home currency this throws, and the outer catch turns it into
        // a false result.
        var basis = Hauswaehrung.Kuerzel;

        var ewuDate = DateTime.Today.AddDays(-30);
        // Non-euro-zone currencies are always included; euro-zone ones only if EWUSeit is set and
        // no older than today minus 30 days. Example: EWUSeit 10 days ago is included, 40 days ago
        // or null is excluded.
        var liste = waehrungen.Where(c =>
        {
          if (Convert.ToBoolean(c.EWU))
          {
            if(c.EWUSeit != null)
              return c.EWUSeit >= ewuDate;
            return false;
          }

          return true;
        }).OrderBy(c => c.Kuerzel).ToList();
        RaiseReportMaxProgress(liste.Count);
        foreach (var waehrung in liste)
        {
          // Counted before the download, so the out value includes currencies whose download
          // failed.
          anzahlWaehrungen++;
          ExchangeRateResult erg = null;
          try
          {
            erg = hbAdapter.GetExchangeRate(basis, waehrung.Kuerzel, 30);
            if (!string.IsNullOrEmpty(erg.Message))
              DefaultLogging.Log(RendazoLoggingCategory.Warning,
                string.Format(CultureInfo.InvariantCulture, "GetExchangeRates für {0}: Code {1}, Message \"{2}\"",
                  waehrung.Kuerzel, erg.ErrorCode, erg.Message));
            // Rates are applied oldest first; rates for codes not in the cache are skipped by the
            // null check below.
            var korr = erg.ExchangeRates.OrderBy(rate => rate.Date);
            foreach (var ew in korr)
            {
              var w = WaehrungByKuerzel(ew.CurrencyTo);
              if (w != null)
              {
                // With exactDate true, only days without a stored rate get one. Existing rates are
                // never overwritten by the download. Euro-zone rates after EWUSeit, which
                // SetKursForDate refuses, are not counted.
                if (GetKursByDate(w, ew.Date, true) == null)
                {
                  if (SetKursForDate(w, ew.Date, ew.Rate) != null)
                    anzahlKurse++;
                }
              }
            }
          }
          catch (Exception ex)
          {
            DefaultLogging.Log(ex);
          }
          finally
          {
            erg?.Dispose();
          }
          RaiseReportProgress();
        }
        return true;
      }
      catch (Exception ex)
      {
        DefaultLogging.Log(ex);
        return false;
      }
      finally
      {
        UnlockKurseChanged();
      }
    }

    private IEnumerable<Waehrung> GetAllCurrencies()
    {
      // Same filter as the non-home branch of GetUsedCurrencies, without the usage check.
      return Waehrungen.Where(w => w.HausWaehrung != true && w.Kuerzel != DalraNexKonstanten.PUNKTEKONTO_KUERZEL);
    }

    public void ChangeHauswaehrung(Waehrung basiswaehrung)
    {
      if (basiswaehrung == null)
        throw new ArgumentNullException("basiswaehrung");
      // The old flag is cleared before the new one is set. If the same currency is passed, it
      // therefore stays the home currency. With none marked yet there is no old flag to clear.
      if (Hauswaehrung != null)
        Hauswaehrung.HausWaehrung = false;
      basiswaehrung.HausWaehrung = true;
      // All stored rates are deleted and the cache is reloaded before listeners hear of the
      // change, so they see no rates quoted against the old base.
      ResetDevisenKurse();
      RaiseHauswaehrungChangedEvent();
    }

    public event EventHandler<EventArgs> HauswaehrungChanged
    {
      // Subscriptions are kept in _weakHauswaehrungChanged instead of a plain delegate field.
      add => _weakHauswaehrungChanged.Add(value);
      remove => _weakHauswaehrungChanged.Remove(value);
    }

    private void RaiseHauswaehrungChangedEvent()
    {
      var e = _weakHauswaehrungChanged.Target;
      if (e != null)
        e(this, new EventArgs());
    }

    #endregion
    #region Eigenschaften

    /// <summary>
    /// All three views read from the Waehrungen collection; they are not snapshots.
    /// </summary>
    public IEnumerable<Waehrung> Waehrungen => _waehrungen.ListeWaehrungen;

    public IEnumerable<Waehrung> WaehrungenMitKursen => _waehrungen.WaehrungenMitKursen;

    public IEnumerable<Waehrung> WaehrungenMitKursenInklHauswaehrung => _waehrungen.WaehrungenMitKursenInklHauswaehrung;

    #endregion
    #region Kurse

    public IEnumerable<WaehrungKur> Kurse(Waehrung waehrung)
    {
      // DateTime.MinValue as the limit day is passed on unchanged, and the trend update is not
      // forced.
      return Kurse(waehrung, DateTime.MinValue);
    }

    public IEnumerable<WaehrungKur> Kurse(Waehrung waehrung, DateTime grenztag)
    {
      return Kurse(waehrung, grenztag, false);
    }

    public IEnumerable<WaehrungKur> Kurse(Waehrung waehrung, DateTime grenztag, bool forceUpdateTendenz)
    {
      return _waehrungen.KurseZurWaehrung(waehrung, grenztag, forceUpdateTendenz);
    }

    public int AnzahlKurse(Waehrung waehrung)
    {
      // A null currency asks the collection for its count without a currency filter.
      if (waehrung == null)
        return _waehrungen.AnzahlKurse();
      return _waehrungen.AnzahlKurse(waehrung);
    }

    public WaehrungKur GetKursByDate(Waehrung waehrung, DateTime datum)
    {
      return GetKursByDate(waehrung, datum, false);
    }

    public WaehrungKur GetKursByDate(Waehrung waehrung, DateTime datum, bool exactDate)
    {
      if (waehrung == null)
        return null;
      // The time part is dropped, so a timestamp late in the day finds the rate stored for that
      // calendar day.
      datum = datum.Date;
      return _waehrungen.GetKursByDate(waehrung, datum, exactDate);
    }


    /// <summary>
    /// Liest den Wert des Waehrungskurses. 
    /// 
    /// Wenn kurs null ist, wird der Kurs aus der Waehrung selbst gelesen, 
    /// falls auch dort keine Kurs gelesen werden kann wird 1 zurueck gegeben
    /// 
    /// </summary>
    /// <param name="kurs">Waehrungkurs. Wenn kurs null ist, wird der Kurs aus der Waehrung selbst gelesen</param>
    public decimal GetKursValue(Waehrung waehrung, WaehrungKur kurs)
    {
      // The home-currency check comes first, so even an explicit rate object is ignored for it and
      // 1 is returned.
      if(waehrung != null && waehrung.HausWaehrung == true)
        return decimal.One;
      // Fallback chain: the rate's value, then the currency's own current Kurs, then 1. Example:
      // kurs null and waehrung.Kurs 1.1 gives 1.1.
      if (kurs == null || kurs.Kurs == null)
      {
        if (waehrung == null)
          return 1;
        if (waehrung.Kurs == null)
          return 1;
        return (decimal)waehrung.Kurs;
      }
      return (decimal)kurs.Kurs;
    }

    /// <summary>
    /// Liest den Waehrungswert aus dem als Parameter uebergebenen Waehrungskurs
    /// </summary>
    /// <returns>Waehrungswert</returns>
    public decimal GetKursValue(WaehrungKur kurs)
    {
      // Unlike the overload taking a currency, no home-currency check happens here; the rate's
      // currency only serves as the fallback value.
      if(kurs == null)
        return decimal.One;
      if(kurs.Kurs != null)
        return (decimal)kurs.Kurs;
      if(kurs.Waehrung != null)
      {
        if(kurs.Waehrung.Kurs != null)
          return (decimal)kurs.Waehrung.Kurs;
      }
      return decimal.One;
    }

    /// <summary>
    /// liest den an einem gegebenen Datum gueltigen Wert einer Waehrung
    /// </summary>
    public decimal GetKursValueByDate(string waehrungsKuerzel, DateTime datum)
    {
      return GetKursValueByDate(waehrungsKuerzel, datum, false);
    }

    /// <summary>
    /// Liefert den zum Datum gueltigen Kurs
    /// </summary>
    /// <param name="exactDate">bei true wird exakt der gewünschte Wert bzw null geliefert</param>
    public decimal GetKursValueByDate(string waehrungsKuerzel, DateTime datum, bool exactDate)
    {
      // An unknown code gives a null currency, GetKursByDate then returns null, and GetKursValue
      // falls through to 1.
      var waehrung = WaehrungByKuerzel(waehrungsKuerzel);
      if(waehrung != null && waehrung.HausWaehrung == true)
        return decimal.One;
      return GetKursValue(waehrung, GetKursByDate(waehrung, datum.Date, exactDate));
    }

    /// <summary>
    /// liest den an einem gegebenen datum gueltigen Wert einer Waehrung
    /// </summary>
    public decimal GetKursValueByDate(Waehrung waehrung, DateTime datum)
    {
      return GetKursValueByDate(waehrung, datum, false);
    }

    /// <summary>
    /// Liefert den zum Datum gueltigen Kurs
    /// </summary>
    /// <param name="exactDate">bei true wird exakt der gewünschte Wert bzw null geliefert</param>
    public decimal GetKursValueByDate(Waehrung waehrung, DateTime datum, bool exactDate)
    {
      if(waehrung != null && waehrung.HausWaehrung == true)
        return decimal.One;
      // With exactDate true and no rate on that day, the currency's own Kurs or 1 is returned, not
      // an error.
      return GetKursValue(waehrung, GetKursByDate(waehrung, datum.Date, exactDate));
    }


    #endregion
    #region Hauswaehrung

    /// <summary>
    /// Liefert die als Hauswaehrung markierte Waehrung
    /// </summary>
    public Waehrung Hauswaehrung => _waehrungen.Hauswaehrung;

    public string HauswaehrungSymbol => Hauswaehrung?.Symbol;

    public string HauswaehrungKuerzel => Hauswaehrung?.Kuerzel;

    #endregion
    #region Ewu

    public DateTime KursGueltigBis(WaehrungKur kurs)
    {
      // Delegated unchanged to the Waehrungen collection.
      return _waehrungen.KursGueltigBis(kurs);
    }

    #endregion
    #region Event's

    //Reihenfolge der Parameter von <see cref="Event System.EventHandler"/> nachgebaut

    public event WaehrungsCacheKurseChangedEventHandler KurseChangedEvent
    {
      // Like HauswaehrungChanged, subscriptions go into a RendazoWeakDelegate; DoKurseChanged
      // reads its Target and skips raising when it is null.
      add => _weakKurseChanged.Add(value);
      remove => _weakKurseChanged.Remove(value);
    }

    #endregion
    #region Schreibend / Lesend

    public IUnitOfWork UnitOfWork
    {
      get { return _unitOfWork; }
      set
      {
        // Assigning the current unit of work again does nothing, so no reload happens.
        if (_unitOfWork != value)
        {
          // Unhooks the old repositories and empties the cache before switching, so no data from
          // the old unit of work stays behind. Setting null leaves an empty cache in which new
          // rates are created unsaved.
          if (_unitOfWork != null)
          {
            _waehrungRepository.ObjectSetChanged -= WaehrungRepositoryOnObjectSetChanged;
            _waehrungRepository = null;
            _kursRepository.ObjectSetChanged -= KursRepositoryOnObjectSetChanged;
            _kursRepository = null;
            _unitOfWork.Disposing -= UnitOfWorkOnDisposing;
            _waehrungen.Clear();
            UnsetLoadEvent();
          }
          _unitOfWork = value;
          if (_unitOfWork != null)
          {
            _kursRepository = _unitOfWork.GetRepository<WaehrungKur>();
            _kursRepository.ObjectSetChanged += KursRepositoryOnObjectSetChanged;
            _waehrungRepository = _unitOfWork.GetRepository<Waehrung>();
            _waehrungRepository.ObjectSetChanged += WaehrungRepositoryOnObjectSetChanged;
            _unitOfWork.Disposing += UnitOfWorkOnDisposing;
            // InitFromDb needs both repositories, so it runs only after they are fetched.
            InitFromDb();
          }
        }
      }
    }

    private void InitFromDb()
    {
      _waehrungen.Clear();
      // Only the number of rates per currency is loaded here, grouped by WaehrungID in the query;
      // the rate rows themselves come later through WaehrungenOnLoadKursDatenEvent.
      var anzahlKurse = _kursRepository.AsQueryable().GroupBy(kurs => kurs.WaehrungID).Select(erg => new KursAnzahl
        {
          WaehrungId = erg.Key,
          Anzahl = erg.Count()
        }).ToList();
      _waehrungen.BulkLoad(_waehrungRepository.AsQueryable(), anzahlKurse);
      SetLoadEvent();
      // Freshly loaded data counts as unchanged, so a following cancel does not reload again.
      _dataChanged = false;
    }

    private void SetLoadEvent()
    {
      if (_loadEventSet)
        return;
      _loadEventSet = true;
      _waehrungen.LoadKursDatenEvent += WaehrungenOnLoadKursDatenEvent;
    }

    private void UnsetLoadEvent()
    {
      if (!_loadEventSet)
        return;
      _waehrungen.LoadKursDatenEvent -= WaehrungenOnLoadKursDatenEvent;
      _loadEventSet = false;
    }

    void WaehrungenOnLoadKursDatenEvent(object sender, LoadKursDatenArgs args)
    {
      // Supplies the rates of one currency ordered by date; without a repository or currency,
      // Daten is left as the collection set it.
      if (args.Waehrung != null && _kursRepository != null)
        args.Daten = _kursRepository.Where(kurs => kurs.WaehrungID == args.Waehrung.WaehrungID).OrderBy(kurs => kurs.Datum);
    }

    private IUnitOfWork _unitOfWork;

    private void UnitOfWorkOnDisposing(IUnitOfWork unitOfWork)
    {
      // Only the disposal of the currently held unit of work detaches the cache; events from an
      // earlier one are ignored.
      if (unitOfWork == _unitOfWork)
        UnitOfWork = null;
    }

    private void WaehrungRepositoryOnObjectSetChanged(object sender, ObjectSetChangedEventArgs objectSetChangedEventArgs)
    {
    }

    private void KursRepositoryOnObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      // Only cancel and save are handled; other change types of the rate repository leave the
      // cache as is.
      if (e.ObjectSetChangedType == ObjectSetChangedTypes.OnCancelChanges)
      {
        NotifyCancelled();
        return;
      }
      else if (e.ObjectSetChangedType == ObjectSetChangedTypes.OnSaveChanges)
      {
        NotifySaved();
        return;
      }
    }

    /// <summary>
    /// Setzt die Devisenkurse neu (Hauswaehrungswechsel)
    /// </summary>
    private void ResetDevisenKurse()
    {
      // Deletes without the euro-zone check, so every stored rate goes, and the current Kurs of
      // each currency is reset to 1 before the reload.
      foreach (var waehrung in Waehrungen)
      {
        DeleteKurse(Kurse(waehrung), false);
        waehrung.Kurs = 1;
      }
      InitFromDb();
    }

    #endregion

    #region Kurse: Aktualisieren, Hinzufuegen, Aendern und Loeschen
    /// <summary>
    /// Methode zum Löschen von Kursen in der DB sowie im Waehrungscache
    /// </summary>
    /// <param name="kurse">Kurse, die gelöscht werden sollen</param>
    private void DeleteKurse(IEnumerable<WaehrungKur> kurse, bool checkEwu)
    {
      // With checkEwu true, a euro-zone rate is deleted only if it is dated before EWUSeit; a null
      // EWUSeit makes the comparison false, so such a rate is kept. kurs.Waehrung must be set.
      // ToList evaluates the filter once, before the cache is changed.
      var deletedEntities =
        (checkEwu
        ? kurse.Where(
            kurs => !Convert.ToBoolean(kurs.Waehrung.EWU) || kurs.Datum < kurs.Waehrung.EWUSeit)
        : kurse).ToList();
      // Order: remove from the cache, then notify, then mark the entities deleted in the
      // repository if one is attached.
      _waehrungen.DeleteKurse(deletedEntities);
      DoKurseChanged(KursAction.Delete, deletedEntities);
      if (_kursRepository != null)
        foreach (var k in deletedEntities)
          _kursRepository.Delete(k);
    }

    public Waehrung WaehrungBySymbol(string symbol)
    {
      return _waehrungen.WaehrungBySymbol(symbol);
    }

    public Waehrung WaehrungByKuerzel(string kuerzel)
    {
      return _waehrungen.WaehrungByKuerzel(kuerzel);
    }

    public IWaehrungPlain WaehrungPlainByKuerzel(string kuerzel)
    {
      // A null or empty code falls back to the home currency; an unknown code yields null.
      var waehrung = string.IsNullOrEmpty(kuerzel) ? Hauswaehrung : WaehrungByKuerzel(kuerzel);
      return GetWaehrungPlain(waehrung);
    }

    public IWaehrungPlain WaehrungPlainBySymbol(string symbol)
    {
      var waehrung = string.IsNullOrEmpty(symbol) ? Hauswaehrung : WaehrungBySymbol(symbol);
      return GetWaehrungPlain(waehrung);
    }

    private IWaehrungPlain GetWaehrungPlain(IWaehrungPlain waehrung)
    {
      if (waehrung == null)
        return null;
      // Callers receive a new WaehrungPlain instance filled by WaehrungPlain.Copy, not the cached
      // currency object.
      var wpl = new WaehrungPlain();
      WaehrungPlain.Copy(waehrung, wpl);
      return wpl;
    }

    public WaehrungKur SetKursForDate(Waehrung waehrung, DateTime datum, decimal kurs)
    {
      if (waehrung == null)
        return null;
      datum = datum.Date;
      KursAction action;
      WaehrungKur result;
      // Euro-zone rates are refused after the changeover day, but the EWUSeit day itself is still
      // accepted; a refused call returns null and raises no event.
      if (Convert.ToBoolean(waehrung.EWU))
        if (waehrung.EWUSeit != null)
          if (datum.Date > ((DateTime)waehrung.EWUSeit).Date)
            return null;
      // Looks up an exact-day match, so a rate for another day is never overwritten.
      result = GetKursByDate(waehrung, datum, true);
      if (result == null)
      {
        result = CreateKurs();
        result.Waehrung = waehrung;
        result.Datum = datum;
        result.Kurs = kurs;
        _waehrungen.Add(result);

        action = KursAction.Add;
      }
      else
      {
        result.Kurs = kurs;
        // Lets the collection recompute what depends on the changed rate of this currency.
        _waehrungen.UpdateKursInWaehrung(waehrung);

        action = KursAction.Change;
      }
      DoKurseChanged(action, new List<WaehrungKur> { result });
      return result;
    }

    public void DeleteKurse(IEnumerable<WaehrungKur> kurse)
    {
      // Public deletions apply the euro-zone check, so euro-zone rates dated on or after EWUSeit
      // are left alone.
      DeleteKurse(kurse, true);
    }

    /// <summary>
    /// Liefert die Anzahl der Nachkommastellen des angebenenen Waehrungssymbols
    /// </summary>
    /// <param name="isoCurrencySymbol">ISO-Waehrungssymbol</param>
    /// <returns>Anzahl der Nachkommastellen</returns>
    public byte GetDecimalDigits(string isoCurrencySymbol)
    {
      var waehrung = WaehrungByKuerzel(isoCurrencySymbol);
      // An unknown code or a missing or zero Faktor yields 0 digits, which also avoids taking the
      // logarithm of zero.
      if (waehrung == null || waehrung.Faktor == null || waehrung.Faktor == 0)
        return 0;
      // The base-10 logarithm of Faktor gives the digit count, truncated by the cast. Example:
      // Faktor 100 gives 2; Faktor 50 gives 1.69, truncated to 1.
      return (byte)Math.Log10(Convert.ToDouble(waehrung.Faktor));
    }

    #endregion
    #endregion
  }
}
