/*
 * Holds one BaumItem per category tree from FAMILIENFINANZEN through VORGAENGE and keeps these
 * items current with the database. Init subscribes to the Kategorie and Baum repositories, builds
 * the ordered list and runs the three refreshes. A Reset event on the Baum set refreshes names and
 * the tax tree, while one on the Kategorie set refreshes visibility and then raises
 * CategoriesChanged. Reset detaches both handlers and empties the list. Init must run before any
 * lookup or Reset, since the list is null until then.
 */
namespace Rendazo.DalraNex.Services
{
  using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
  using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
  using Rendazo.DalraNex.Services.Base.Enums;
  using Rendazo.DalraNex.Services.Interfaces;
  using Rendazo.DalraNex.Services.PocoEntities;
  using Rendazo.Utils.Classes;
  using Rendazo.Utils.Classes.BaseClasses;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class BaumManager : NotifyPropertyChanged, IBaumManager
  {
    #region Fields

    private List<BaumItem> _baeume;

    #endregion
    #region Properties

    /// <summary>
    /// True when at least one loaded tree is licensed; set only in Init and Reset, and it raises no
    /// change notification.
    /// </summary>
    public bool CanChangeFilter { get; private set; }

    public event EventHandler<EventArgs> CategoriesChanged;

    #endregion
    #region Methods

    public void Init(IUnitOfWork unitOfWork)
    {
      if (unitOfWork == null)
      {
        throw new ValueNullException("unitOfWork");
      }

      // Calling Init again without Reset in between adds these handlers a second time, so each
      // event would then be handled twice.
      unitOfWork.GetRepository<Kategorie>().ObjectSetChanged += this.OnKategorie_ObjectSetChanged;

      IEntityRepository<Baum> baumRepository = unitOfWork.GetRepository<Baum>();
      baumRepository.ObjectSetChanged += this.OnBaum_ObjectSetChanged;

      // The range test relies on the enum order and keeps every tree whose TreeEnum lies between
      // FAMILIENFINANZEN and VORGAENGE inclusive; ordering by BaumID fixes the order that Items
      // returns.
      this._baeume = baumRepository
        .Where(b => b.TreeEnum >= CategoryTrees.FAMILIENFINANZEN && b.TreeEnum <= CategoryTrees.VORGAENGE)
        .OrderBy(b => b.BaumID)
        .Select(b => new BaumItem(b))
        .ToList();

      this.UpdateVisibility();
      this.UpdateBezeichnung();
      this.UpdateSteuerkategorieFuerBuchungsKlassen(true);

      this.CanChangeFilter = this._baeume.Any(b => b.Enabled);
    }

    public void Reset(IUnitOfWork unitOfWork)
    {
      IEntityRepository<Kategorie> kategorieRepository = unitOfWork.GetRepository<Kategorie>();
      if (kategorieRepository != null)
      {
        kategorieRepository.ObjectSetChanged -= this.OnKategorie_ObjectSetChanged;
      }

      IEntityRepository<Baum> baumRepository = unitOfWork.GetRepository<Baum>();
      if (baumRepository != null)
      {
        baumRepository.ObjectSetChanged -= this.OnBaum_ObjectSetChanged;
      }

      this._baeume.Clear();

      this.CanChangeFilter = false;
    }

    public IEnumerable<IBaumItem> Items
    {
      get
      {
        // Not a snapshot: an enumeration obtained before Reset sees the list emptied by Clear.
        return this._baeume.AsEnumerable();
      }
    }

    public IBaumItem GetBaumItem(CategoryTrees tree)
    {
      // Matches on BaumID, not TreeEnum, so an item is found only where the ID equals the enum's
      // integer value; otherwise the result is null.
      return this._baeume.FirstOrDefault(b => b.Baum.BaumID == (int)tree);
    }

    public IEnumerable<IBaumItem> GetBaumItems(CategoryTreeType baumTyp)
    {
      // Copied into a new list, unlike Items, so later changes to the manager do not affect the
      // returned sequence.
      return this._baeume.Where(b => b.Baum.BaumTyp == baumTyp).ToList();
    }

    public IBaumItem Baum1
    {
      get
      {
        return this.GetBaumItem(CategoryTrees.FAMILIENFINANZEN);
      }
    }

    public IBaumItem KategorieBaum
    {
      get
      {
        return this.Baum1;
      }
    }

    public IBaumItem Baum2
    {
      get
      {
        return this.GetBaumItem(CategoryTrees.GESCHAEFTLICH);
      }
    }

    public IBaumItem Baum3
    {
      get
      {
        return this.GetBaumItem(CategoryTrees.STEUER);
      }
    }

    public IBaumItem Baum4
    {
      get
      {
        return this.GetBaumItem(CategoryTrees.PROJEKTE);
      }
    }

    public IBaumItem Baum5
    {
      get
      {
        return this.GetBaumItem(CategoryTrees.VORGAENGE);
      }
    }

    private void OnBaum_ObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      if (e.ObjectSetChangedType == ObjectSetChangedTypes.Reset)
      {
        this.UpdateBezeichnung();
        this.UpdateSteuerkategorieFuerBuchungsKlassen(false);
      }
    }

    private void OnKategorie_ObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
    {
      if (e.ObjectSetChangedType == ObjectSetChangedTypes.Reset)
      {
        // Visibility is updated before the event is raised so handlers already see the new Show
        // values; change types other than Reset are ignored.
        this.UpdateVisibility();
        this.CategoriesChanged?.Invoke(this, new EventArgs());
      }
    }

    private void UpdateBezeichnung()
    {
      foreach (BaumItem item in this._baeume)
      {
        item.UpdateBezeichnung();
      }
    }

    private void UpdateVisibility()
    {
      foreach (BaumItem item in this._baeume)
      {
        item.UpdateShowing();
      }
    }

    private void UpdateSteuerkategorieFuerBuchungsKlassen(bool force)
    {
      // If no loaded tree is marked IstSteuer, CategoryTrees.None is passed to all four booking
      // classes. Init passes true for force, while the Baum reset handler passes false.
      BaumItem steuerBaum = this._baeume.FirstOrDefault(item => item.Baum.IstSteuer);

      Buchung.InitSteuerkategorie(steuerBaum?.Baum.TreeEnum ?? CategoryTrees.None, force);
      AuswertungBuchung.InitSteuerkategorie(steuerBaum?.Baum.TreeEnum ?? CategoryTrees.None, force);
      DepotBuchung.InitSteuerkategorie(steuerBaum?.Baum.TreeEnum ?? CategoryTrees.None, force);
      DepotBuchungPlain.InitSteuerkategorie(steuerBaum?.Baum.TreeEnum ?? CategoryTrees.None, force);
    }

    #endregion
  }
}
