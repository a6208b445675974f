/*
 * Wraps one category tree for binding in the UI. The constructor works out whether the tree is
 * licensed, whether it should be shown, and its display name. Property setters raise change
 * notifications only when a value actually changes. MenuHeader and ToolTip are computed from
 * Bezeichnung on every read, so UpdateBezeichnung announces them by name. The internal Update
 * methods let a manager refresh an existing item after its tree or categories change.
 */
namespace Rendazo.DalraNex.Services
{
  using Rendazo.DalraNex.Services.Base.Enums;
  using Rendazo.DalraNex.Services.Interfaces;
  using Rendazo.DalraNex.Services.LicenseAccess;
  using Rendazo.DalraNex.Services.PocoEntities;
  using Rendazo.Utils.Classes.BaseClasses;
  using System.Linq;

  public class BaumItem : NotifyPropertyChanged, IBaumItem
  {
    #region Fields

    private bool _show;

    private string _bezeichnung;

    #endregion
    #region Properties

    public Baum Baum { get; }

    /// <summary>
    /// Set only by the constructor through UpdateEnabled, and it raises no notification, so a
    /// license change after construction is not reflected.
    /// </summary>
    public bool Enabled { get; private set; }

    public bool Show
    {
      get
      {
        return this._show;
      }
      set
      {
        if (value != this._show)
        {
          this._show = value;
          this.OnPropertyChanged();
        }
      }
    }

    public string Bezeichnung
    {
      get
      {
        return this._bezeichnung;
      }
      set
      {
        if (value != this._bezeichnung)
        {
          this._bezeichnung = value;
          this.OnPropertyChanged();
        }
      }
    }

    public string MenuHeader
    {
      get
      {
        return this.Bezeichnung + " zuweisen";
      }
    }

    public string ToolTip
    {
      get
      {
        // For example, Bezeichnung "Steuer" with BaumID 3 yields "Steuer-Kategorie auswählen
        // (Strg+3)".
        return this.Bezeichnung + "-Kategorie auswählen (Strg+" + this.Baum.BaumID + ")";
      }
    }

    #endregion
    #region Constructors

    public BaumItem(Baum baum)
    {
      this.Baum = baum;
      // UpdateEnabled must run first because UpdateShowing reads Enabled.
      this.UpdateEnabled();
      this.UpdateShowing();
      this.UpdateBezeichnung();
    }

    #endregion
    #region Methods

    private void UpdateEnabled()
    {
      switch (this.Baum.TreeEnum)
      {
        case CategoryTrees.FAMILIENFINANZEN:
          this.Enabled = LicenseService.ProduktConfig.Features.IsAllowed(CategoryFeatures.Familienkasse);
          break;
        case CategoryTrees.GESCHAEFTLICH:
          this.Enabled = LicenseService.ProduktConfig.Features.IsAllowed(CategoryFeatures.Geschaeftlich);
          break;
        case CategoryTrees.STEUER:
          this.Enabled = LicenseService.ProduktConfig.Features.IsAllowed(CategoryFeatures.Steuerkategorie);
          break;
        case CategoryTrees.PROJEKTE:
          this.Enabled = LicenseService.ProduktConfig.Features.IsAllowed(CategoryFeatures.Projekte);
          break;
        case CategoryTrees.VORGAENGE:
          this.Enabled = LicenseService.ProduktConfig.Features.IsAllowed(CategoryFeatures.Vorgang);
          break;
        default:
          this.Enabled = false;
          break;
      }
    }

    internal void UpdateShowing()
    {
      // The family-finance tree is shown whenever it is licensed, even with no categories. Every
      // other tree also needs at least one entry in KategorieSet, so an enabled tree with an empty
      // set stays hidden.
      if (this.Baum.TreeEnum == CategoryTrees.FAMILIENFINANZEN)
      {
        this.Show = this.Enabled;
      }
      else
      {
        this.Show = this.Enabled && this.Baum.KategorieSet.Any();
      }
    }

    internal void UpdateBezeichnung()
    {
      this.Bezeichnung = this.Baum.Baumbezeichnung;
      // Raised every time, even when Bezeichnung did not change, because these derived properties
      // have no setter of their own to notify.
      this.OnPropertyChanged("MenuHeader");
      this.OnPropertyChanged("ToolTip");
    }

    #endregion
  }
}
