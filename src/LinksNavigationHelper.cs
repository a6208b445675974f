/*
 * Keeps one favourites-navigation helper per unit of work and turns the stored Favorit records
 * into the item trees that the navigation UI shows. GetFavoriten reads the favourites, optionally
 * brings them in line with the current accounts and reports, and wraps each root in a
 * NavigationCategory. GetPossibleFavorits builds the full catalogue of areas, functions, accounts,
 * reports and payment kinds, and marks the ones that already have a favourite. FavoritenAnpassen
 * writes an edited catalogue back as favourites, with their order and parents. Static lookup
 * tables give each area or function its header, image key, licence availability and group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Media;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Auswertung.Interfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.BaseClasses;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Commands;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Rendazo.UI.Controls;
using System.Windows.Controls;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// An instance is bound to one unit of work through its favourite set and registers itself in
    /// the static Instances map. It stays there until that unit of work is disposed, RemoveInstance
    /// is called, or UnitOfWork is set to another value.
    /// </summary>
    public class LinksNavigationHelper : IDisposable
    {
        /// <summary>
        /// Parsed once in the constructor and shared by every NavigationCategory this instance
        /// builds, but only in non-popup style.
        /// </summary>
        private readonly Brush _background;
        /// <summary>
        /// Registry keyed by unit of work. The UnitOfWork setter is the only place that adds
        /// entries, and it calls Dictionary.Add, so registering a unit of work a second time throws
        /// ArgumentException.
        /// </summary>
        private static readonly Dictionary<IUnitOfWork, LinksNavigationHelper> Instances = new Dictionary<IUnitOfWork, LinksNavigationHelper>();
        /// <summary>
        /// Favourite set of the current unit of work and the single source for every lookup, create
        /// and delete in this class. It is null until a non-null unit of work is first assigned.
        /// </summary>
        private IActiveEntities<Favorit> _favoriten;
        /// <summary>
        /// These two static lists are shared by all instances. Entries in them still produce items,
        /// but GetFavoriten drops disabled areas, GetPossibleFavorits leaves them out, and
        /// GetBereiche or GetFunktionen mark them as not enabled.
        /// </summary>
        private static readonly List<ProgrammBereiche> DisabledProgrammBereiche = new List<ProgrammBereiche>();
        private static readonly List<ProgrammGlobaleFunktionen> DisabledGlobaleFunktionen = new List<ProgrammGlobaleFunktionen>();
        /// <summary>
        /// Resolved lazily by CheckSteuervorschauModel the first time Available is asked about
        /// Steuervorschau under a licence that allows it. It is then cached for the whole process.
        /// </summary>
        private static ISteuervorschauExtern _steuervorschauModel = null;

        /// <summary>
        /// Set on each GetFavoriten call and read by Abschliessen to choose the template, the
        /// background and the command binding. This makes the instance's output depend on the style
        /// of the most recent call.
        /// </summary>
        private bool _popupStyle;

        /// <summary>
        /// Both bindings only point at a static command object. They are built once and reused for
        /// every category's Command property, the delayed one for popup style.
        /// </summary>
        private readonly Binding _commandBinding;
        private readonly Binding _commandBindingDelayed;

        #region Instances
        public static LinksNavigationHelper Instance(IUnitOfWork unitOfWork)
        {
            return Instance(unitOfWork, false);
        }
        /// <summary>
        /// Looks the helper up in the registry and, when create is true and none exists, builds a
        /// new one. Its constructor registers it, so a later lookup finds the same instance. A null
        /// unit of work always yields null, and a missing entry with create false yields null.
        /// </summary>
        public static LinksNavigationHelper Instance(IUnitOfWork unitOfWork, bool create)
        {
            if (unitOfWork == null)
            {
                return null;
            }
            LinksNavigationHelper instance;
            if (!Instances.TryGetValue(unitOfWork, out instance) && create)
            {
                instance = new LinksNavigationHelper(unitOfWork);
            }
            return instance;
        }
        /// <summary>
        /// Uses the non-creating lookup, so an unregistered unit of work is a no-op. The entry is
        /// removed before Dispose runs, and Dispose then clears UnitOfWork, which tries the same
        /// removal again without harm.
        /// </summary>
        public static void RemoveInstance(IUnitOfWork unitOfWork)
        {
            if (unitOfWork == null)
            {
                return;
            }
            var instance = Instance(unitOfWork);
            if (instance != null)
            {
                Instances.Remove(unitOfWork);
                instance.Dispose();
            }
        }

        /// <summary>
        /// Reads through the favourite set, so it is null before the first assignment and after
        /// being cleared. The setter either creates the favourite set from the first non-null value
        /// or rebinds the existing set, then registers the new value and subscribes to its
        /// Disposing event.
        /// </summary>
        public IUnitOfWork UnitOfWork
        {
            get { return _favoriten != null ? _favoriten.UnitOfWork : null; }
            set
            {
                if (_favoriten == null)
                {
                    if (value != null)
                    {
                        _favoriten = value.CreateActiveEntities<Favorit>();
                    }
                }
                else
                {
                    // Unhooks and unregisters the previous unit of work before rebinding, so one
                    // helper is never reachable through two keys and never reacts to the old unit
                    // of work's disposal.
                    if (_favoriten.UnitOfWork != null)
                    {
                        _favoriten.UnitOfWork.Disposing -= UnitOfWorkDisposing;
                        Instances.Remove(_favoriten.UnitOfWork);
                    }
                    _favoriten.UnitOfWork = value;
                }
                // Assigning null leaves the helper unregistered and detached, which is how both
                // disposal paths release it.
                if (value != null)
                {
                    Instances.Add(value, this);
                    value.Disposing += UnitOfWorkDisposing;
                }
            }
        }

        /// <summary>
        /// Runs when the owning unit of work disposes. It drops the registry entry and detaches the
        /// favourite set from it. The helper itself is not disposed, so the favourite set stays
        /// alive.
        /// </summary>
        private void UnitOfWorkDisposing(IUnitOfWork unitOfWork)
        {
            Instances.Remove(unitOfWork);
            UnitOfWork = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the brush and bindings exist before
        /// the setter registers the instance.
        /// </summary>
        private LinksNavigationHelper(IUnitOfWork unitOfWork) : this()
        {
            UnitOfWork = unitOfWork;
        }

        #endregion

        #region Initialisierungen

        /// <summary>
        /// Areas whose favourites carry a numeric KontoID in their Parameter. CheckKonten and
        /// FavoritenAnpassen use this set to tie such favourites to the Favorit flag on Konto
        /// records.
        /// </summary>
        private readonly List<ProgrammBereiche> _kontoBereiche = new List<ProgrammBereiche>
        {
            ProgrammBereiche.Buchungen,
            ProgrammBereiche.Versicherungsdepot,
            ProgrammBereiche.Sachwertdepot,
            ProgrammBereiche.Wertpapierdepot,
            ProgrammBereiche.Punkteübersicht
        };

        private LinksNavigationHelper()
        {
            _background = (Brush)new BrushConverter().ConvertFrom("#11FFFFFF");
            _commandBinding = new Binding
            {
                Source = ProgrammbereichCommands.CallProgrammbereich
            };
            _commandBindingDelayed = new Binding
            {
                Source = ProgrammbereichCommands.CallProgrammbereichDelayed
            };
        }

        /// <summary>
        /// Replaces the item's Content with a NavigationCategory whose ItemsSource is bound to the
        /// item's Children, so children added later still show up. Must run after the children have
        /// been attached, as GetFavoriten does. The automation name is "AN_" followed by the
        /// header, e.g. "AN_Buchungen".
        /// </summary>
        private void Abschliessen(ProgrammBereichItem gruppe, bool fuerFavoriten)
        {
            NavigationCategory category = new NavigationCategory
            {
                Header = gruppe.Header,
                MouseOverEnabled = fuerFavoriten
            };

            Binding binding = new Binding("Children")
            {
                Source = gruppe
            };

            AutomationProperties.SetName(category, string.Format(CultureInfo.InvariantCulture, "AN_{0}", gruppe.Header));
            category.SetBinding(ItemsControl.ItemsSourceProperty, binding);
            // The resource keys are looked up from the visual tree at run time, so both templates
            // must be defined in reachable resources, one for each style.
            category.SetResourceReference(ItemsControl.ItemTemplateProperty, _popupStyle ? "programmBereichPopupTemplate" : "programmBereichTemplate");

            if (!_popupStyle) category.Background = _background;

            // Only items that report CanExecute get a command, and the item itself is the command
            // parameter. Others show as plain, non-clickable categories.
            if (gruppe.CanExecute)
            {
                category.CommandParameter = gruppe;
                category.SetBinding(NavigationCategory.CommandProperty,
                    _popupStyle ? _commandBindingDelayed : _commandBinding);
            }

            gruppe.Content = category;
        }

        public bool IstFavorit(ProgrammBereiche bereich)
        {
            return IstFavorit(bereich, "");
        }

        public bool IstFavorit(ProgrammBereiche bereich, string caption)
        {
            return IstFavorit(bereich, caption, "");
        }

        /// <summary>
        /// An empty caption is replaced by the area's default header, but GetFavorit ignores the
        /// caption whenever the parameter is empty. The caption only matters for favourites that
        /// have a parameter, such as an account id.
        /// </summary>
        public bool IstFavorit(ProgrammBereiche bereich, string caption, string parameter)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = Header(bereich);
            }
            return GetFavorit(bereich, caption, parameter) != null;
        }

        public void LoescheFavorit(ProgrammBereiche bereich, bool withSave)
        {
            LoescheFavorit(bereich, withSave, "");
        }

        public void LoescheFavorit(ProgrammBereiche bereich, bool withSave, string caption)
        {
            LoescheFavorit(bereich, withSave, caption, "");
        }

        /// <summary>
        /// Resolves the favourite the same way IstFavorit does and deletes only the first match.
        /// Nothing happens when no favourite matches. withSave false leaves the deletion pending
        /// until someone saves the unit of work.
        /// </summary>
        public void LoescheFavorit(ProgrammBereiche bereich, bool withSave, string caption, string parameter)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = Header(bereich);
            }
            var favorit = GetFavorit(bereich, caption, parameter);
            if (favorit != null)
            {
                _favoriten.Delete(favorit);

                if (withSave)
                {
                    UnitOfWork.Save();
                }
            }
        }

        /// <summary>
        /// Creates a favourite only when no matching one exists, so repeated calls are idempotent.
        /// Unlike IstFavorit, the caption is not defaulted before the lookup, which matters only
        /// when a parameter is given.
        /// </summary>
        public void SetzeFavorit(ProgrammBereiche bereich, bool withSave, string caption = "", string parameter = "")
        {
            var favorit = GetFavorit(bereich, caption, parameter);
            if (favorit == null)
            {
                Favorit gruppe = null;
                var pHeader = Header(bereich);
                // Since && binds tighter than ||, a parent is needed whenever a parameter is
                // given, or a caption differs from the default header. For example, ("Giro", "17")
                // under Buchungen attaches to the parameterless Buchungen favourite, which is
                // created first if missing.
                if (!string.IsNullOrEmpty(caption) && caption != pHeader || !string.IsNullOrEmpty(parameter))
                {
                    gruppe = GetFavorit(bereich, "", "");
                    if (gruppe == null)
                    {
                        gruppe = _favoriten.CreateAndAddObject();
                        gruppe.ProgrammBereich = bereich;
                        gruppe.Reihenfolge = _favoriten.Count;
                        gruppe.GruppeEnum = Gruppe(bereich);
                        gruppe.AutoFavorit = false;
                    }
                }
                // Reihenfolge takes the current size of the favourite set, which places the new
                // entry after the existing ones until FavoritenAnpassen renumbers the set.
                favorit = _favoriten.CreateAndAddObject();
                favorit.ParentFavorit = gruppe;
                favorit.Reihenfolge = _favoriten.Count;
                favorit.ProgrammBereich = bereich;
                // A caption equal to the default header is not stored. The item then falls back to
                // Header(bereich) when it is shown.
                if (caption != pHeader)
                    favorit.Caption = caption;
                favorit.Parameter = parameter;
                favorit.AutoFavorit = false;

                if (withSave)
                {
                    UnitOfWork.Save();
                }
            }
        }

        /// <summary>
        /// Builds one item per available area in the given order and skips unavailable ones.
        /// Disabled areas are kept but get IsEnable false. Each item's Content points to itself
        /// until Abschliessen replaces it.
        /// </summary>
        private List<CustomizableBaseItem> GetBereiche(CustomizableBaseItem parent, IEnumerable<ProgrammBereiche> bereiche)
        {
            var gruppenListe = new List<CustomizableBaseItem>();
            foreach (var b in bereiche)
            {
                if (Available(b))
                {
                    var gruppe = new ProgrammBereichItem(b)
                    {
                        Header = Header(b),
                        Modulname = Header(b),
                        ParentItem = parent,
                        IsVisible = true,
                        CollapsedImageKey = CollapsedImageKey(b)
                    };
                    gruppe.Content = gruppe;
                    gruppenListe.Add(gruppe);

                    if (DisabledProgrammBereiche.Contains(b))
                    {
                        gruppe.IsEnable = false;
                    }
                }
            }
            return gruppenListe;
        }

        /// <summary>
        /// Counterpart of GetBereiche for global functions. It sets no Modulname, since that is
        /// only filled from an area header.
        /// </summary>
        private List<CustomizableBaseItem> GetFunktionen(CustomizableBaseItem parent, IEnumerable<ProgrammGlobaleFunktionen> funktionen)
        {
            var gruppenListe = new List<CustomizableBaseItem>();
            foreach (var funktion in funktionen)
            {
                if (Available(funktion))
                {
                    var gruppe = new ProgrammBereichItem(funktion)
                    {
                        Header = Header(funktion),
                        ParentItem = parent,
                        IsVisible = true,
                        CollapsedImageKey = CollapsedImageKey(funktion)
                    };
                    gruppe.Content = gruppe;
                    gruppenListe.Add(gruppe);

                    if (DisabledGlobaleFunktionen.Contains(funktion))
                    {
                        gruppe.IsEnable = false;
                    }
                }
            }
            return gruppenListe;
        }

        /// <summary>
        /// Creates an item that carries only the group's header, with no area or function attached.
        /// </summary>
        private ProgrammBereichItem Starten(ProgrammGruppe gruppe)
        {
            return new ProgrammBereichItem(Header(gruppe));
        }

        /// <summary>
        /// Builds the favourite navigation tree. It may reset to defaults and sync with accounts
        /// and reports, then walks the root favourites in Reihenfolge order and gives each its
        /// child favourites. Every root is closed by Abschliessen. Any exception is logged and
        /// yields an empty list, the same result as having no usable favourites.
        /// </summary>
        public List<ProgrammBereichItem> GetFavoriten(bool popupStyle, bool checkKonten, bool checkAuswertungen, GetGuidZuBerichtId GetGuidZuBerichtIdDelegate)
        {
            try
            {
                _popupStyle = popupStyle;

                List<ProgrammBereichItem> result = new List<ProgrammBereichItem>();

                // An empty favourite set is replaced by the configured defaults.
                // CreateDefaultFavoriten saves on its own, so later IsModified checks only see
                // changes made by the sync steps.
                if (!_favoriten.Any())
                {
                    CreateDefaultFavoriten();
                }

                if (checkKonten)
                {
                    CheckKonten();
                }

                if (checkAuswertungen)
                {
                    CheckAuswertungen(GetGuidZuBerichtIdDelegate);
                }

                // Only roots are iterated here. Children are reached through ChildFavoritSet, and
                // root order follows the stored Reihenfolge, not insertion order.
                foreach (var favorit in _favoriten.Where(f => f.ParentFavorit == null).OrderBy(f => f.Reihenfolge))
                {
                    ProgrammBereichItem item;

                    if (favorit.BereichTypEnum == ProgrammBereichTyp.Bereich)
                    {
                        item = GetProgrammBereichItem(null, favorit.ProgrammBereich, favorit);
                        // Disabled areas are dropped after the item is built. Their child
                        // favourites are then skipped as well, since children are only processed
                        // for a non-null root.
                        if (item != null && DisabledProgrammBereiche.Contains(favorit.ProgrammBereich))
                        {
                            item = null;
                        }
                    }
                    else
                    {
                        item = GetProgrammBereichItem(null, favorit.ProgrammFunktion, favorit);
                    }


                    if (item != null)
                    {
                        item.IsVisible = true;
                        // The Children list is created only when at least one child favourite
                        // exists. A child whose area or function is unavailable is silently left
                        // out, because GetProgrammBereichItem returns null without adding
                        // anything.
                        foreach (var child in favorit.ChildFavoritSet.OrderBy(f => f.Reihenfolge))
                        {
                            if (item.Children == null)
                            {
                                item.Children = new List<CustomizableBaseItem>();
                            }
                            switch (child.BereichTypEnum)
                            {
                                case ProgrammBereichTyp.Bereich:
                                    GetProgrammBereichItem(item, child.ProgrammBereich, child);
                                    break;
                                case ProgrammBereichTyp.Funktion:
                                    GetProgrammBereichItem(item, child.ProgrammFunktion, child);
                                    break;
                            }
                        }
                        Abschliessen(item, true);
                        result.Add(item);
                    }
                }

                // Saves the deletions, caption updates and new favourites that CheckKonten or
                // CheckAuswertungen made. Nothing is written when neither ran or neither changed
                // anything.
                if (_favoriten.IsModified)
                {
                    UnitOfWork.Save();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors are swallowed after logging, so callers cannot tell a failure from an
                // empty favourite list.
                DefaultLogging.Log(ex);
                return new List<ProgrammBereichItem>();
            }
        }

        /// <summary>
        /// Aligns account-bound favourites with the Konto table in two passes. The first deletes or
        /// renames existing favourites, and the second adds a favourite for each account flagged as
        /// favourite that still lacks one. It iterates over a snapshot, so deleting while looping
        /// does not disturb enumeration.
        /// </summary>
        private void CheckKonten()
        {
            var konten = UnitOfWork.GetRepository<Konto>().GetAll().ToList();
            foreach (var favorit in _favoriten.ToList())
            {
                if (_kontoBereiche.Contains(favorit.ProgrammBereich) && !string.IsNullOrEmpty(favorit.Parameter))
                {
                    int kontoid;
                    // Parameters that are not integers are left untouched. Only numeric ones are
                    // treated as account ids.
                    if (int.TryParse(favorit.Parameter, out kontoid))
                    {
                        var k = konten.FirstOrDefault(konto => konto.KontoID == kontoid);
                        if (k != null && k.Favorit == true)
                        {
                            favorit.Caption = k.Kontoname;
                            // A Buchungen favourite whose account type maps to another area is
                            // removed. For example, a Depot account with id 42 loses its Buchungen
                            // entry, and the second pass then recreates it under Wertpapierdepot
                            // with parameter "42".
                            if (favorit.ProgrammBereich == ProgrammBereiche.Buchungen)
                            {
                                bool ok;
                                var bereich = GetProgrammBereichZuKontoTyp(k.Kontotyp.AccountType, out ok);
                                if (ok && bereich != ProgrammBereiche.Buchungen)
                                {
                                    _favoriten.Delete(favorit);
                                }
                            }
                        }
                        else
                        {
                            // Covers both a deleted account and an account no longer flagged as
                            // favourite.
                            _favoriten.Delete(favorit);
                        }
                    }
                }
            }

            // The caption was synced to the account name in the first pass, so GetFavorit's
            // caption test matches existing entries. SetzeFavorit is called without saving because
            // GetFavoriten saves afterwards.
            foreach (var konto in konten.Where(k => k.Favorit == true))
            {
                bool ok;
                var bereich = GetProgrammBereichZuKontoTyp(konto.Kontotyp.AccountType, out ok);
                if (ok)
                {
                    if (GetFavorit(bereich, konto.Kontoname, konto.KontoID.ToString(CultureInfo.InvariantCulture)) == null)
                    {
                        SetzeFavorit(bereich, false, konto.Kontoname, konto.KontoID.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps report favourites in step with the report parameters whose group is visible.
        /// Numeric legacy ids are converted to model GUIDs through the delegate. Favourites with no
        /// matching model are deleted, and those that match get the current report name as caption.
        /// </summary>
        private void CheckAuswertungen(GetGuidZuBerichtId GetGuidZuBerichtIdDelegate)
        {
            var parameter = DataProviderContainer.Resolve<IAuswertungManager<AuswertungNeu>>().GetAvailableAuswertungParameter().Where(p => p.GroupVisible).ToList();
            foreach (var favorit in _favoriten.ToList())
            {
                if (favorit.ProgrammBereich == ProgrammBereiche.Auswertungen && !string.IsNullOrEmpty(favorit.Parameter))
                {
                    Guid modelId;
                    // The delegate is consulted only for parameters that are not GUIDs, and only
                    // when it is given. A successful conversion rewrites the stored parameter, so
                    // the next call parses the GUID directly.
                    if (!Guid.TryParse(favorit.Parameter, out modelId) && GetGuidZuBerichtIdDelegate != null)
                    {
                        int id;
                        if (int.TryParse(favorit.Parameter, out id))
                        {
                            var s = GetGuidZuBerichtIdDelegate(id);
                            if (Guid.TryParse(s, out modelId))
                            {
                                favorit.Parameter = s;
                            }
                        }
                    }
                    // The lookup runs even if the conversion failed. Whatever id results must
                    // match a listed visible report, or the favourite is deleted.
                    var item = parameter.FirstOrDefault(p => p.ModelId == modelId);
                    if (item == null)
                    {
                        _favoriten.Delete(favorit);
                    }
                    else
                    {
                        favorit.Caption = item.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a stored favourite into an item if the area is licensed. A stored caption
        /// overrides the default header, and a null AutoFavorit counts as false. With a parent
        /// given, the item is appended to the parent's Children, which the caller must have
        /// created.
        /// </summary>
        private ProgrammBereichItem GetProgrammBereichItem(ProgrammBereichItem gruppe, ProgrammBereiche bereich, Favorit favorit)
        {
            if (Available(bereich))
            {
                var item = new ProgrammBereichItem(bereich)
                {
                    Header = string.IsNullOrEmpty(favorit.Caption) ? Header(bereich) : favorit.Caption,
                    CommandParameter = favorit.Parameter,
                    Modulname = Header(bereich),
                    IsVisible = true,
                    OpenOnStart = favorit.AutoFavorit.GetValueOrDefault(),
                    CollapsedImageKey = CollapsedImageKey(bereich)
                };
                item.Content = item;
                if (gruppe != null)
                {
                    item.ParentItem = gruppe;
                    gruppe.Children.Add(item);
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Same as the area overload, for global functions, but without a Modulname.
        /// </summary>
        private ProgrammBereichItem GetProgrammBereichItem(ProgrammBereichItem gruppe, ProgrammGlobaleFunktionen funktion, Favorit favorit)
        {
            if (Available(funktion))
            {
                var item = new ProgrammBereichItem(funktion);
                item.Header = string.IsNullOrEmpty(favorit.Caption) ? Header(funktion) : favorit.Caption;
                item.CommandParameter = favorit.Parameter;
                item.Content = item;
                item.IsVisible = true;
                item.OpenOnStart = favorit.AutoFavorit.GetValueOrDefault();
                item.CollapsedImageKey = CollapsedImageKey(funktion);
                if (gruppe != null)
                {
                    item.ParentItem = gruppe;
                    gruppe.Children.Add(item);
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Flattens in pre-order to at most three levels, meaning roots, children and
        /// grandchildren. Deeper descendants are not included. It returns null, not an empty list,
        /// for null or empty input, so callers must check before enumerating.
        /// </summary>
        public static List<CustomizableBaseItem> MakeFlatList(List<CustomizableBaseItem> list)
        {
            if (list == null || !list.Any()) { return null; }
            var result = new List<CustomizableBaseItem>();
            foreach (var m in list)
            {
                result.Add(m);
                if (m.HasChildren)
                {
                    foreach (var p in m.Children)
                    {
                        result.Add(p);
                        if (p.HasChildren)
                        {
                            result.AddRange(p.Children);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Typed variant of the same flattening. Children that are not ProgrammBereichItem are
        /// skipped together with their own subtrees.
        /// </summary>
        public static List<ProgrammBereichItem> MakeFlatList(List<ProgrammBereichItem> list)
        {
            if (list == null || !list.Any()) { return null; }
            var result = new List<ProgrammBereichItem>();
            foreach (var m in list)
            {
                result.Add(m);
                if (m.HasChildren)
                {
                    foreach (var p in m.Children.OfType<ProgrammBereichItem>())
                    {
                        result.Add(p);
                        if (p.HasChildren)
                        {
                            result.AddRange(p.Children.OfType<ProgrammBereichItem>());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes an edited catalogue, such as the one from GetPossibleFavorits, back to storage.
        /// Hidden leaves lose their favourite and account flag, visible roots and their descendants
        /// get favourites numbered 1, 2, 3 and so on by DisplayIndex, and visible account children
        /// set Konto.Favorit. Every element is cast to ProgrammBereichItem, so other item types
        /// would throw.
        /// </summary>
        public void FavoritenAnpassen(List<CustomizableBaseItem> list)
        {
            if (list == null || !list.Any())
            {
                return;
            }
            var all = MakeFlatList(list);
            foreach (var item in all.Where(i => i.ParentItem != null && i.HasChildren))
            {
                item.IsVisible = false; // Abhängigkeiten sind aufzuräumen
            }
            // An item's favourite is deleted only when it is hidden, has no visible children and
            // actually has a favourite. Intermediate nodes just hidden above fall here when they
            // had one.
            var invisibleItems = all.Where(i => !i.IsVisible && !i.HasVisibleChildren && ((ProgrammBereichItem)i).Favorit != null).ToList();
            if (invisibleItems.Any())
            {
                foreach (ProgrammBereichItem item in invisibleItems)
                {
                    _favoriten.Delete(item.Favorit);
                    if (item.Bereich != null)
                    {
                        if (_kontoBereiche.Contains(item.Bereich.Value))
                        {
                            int kontoId;
                            if (int.TryParse(item.CommandParameter, out kontoId))
                            {
                                var konto = UnitOfWork.GetRepository<Konto>().FirstOrDefault(k => k.KontoID == kontoId);
                                if (konto != null)
                                {
                                    konto.Favorit = false;
                                }
                            }
                        }
                    }
                }
            }

            // Numbering is shared across the whole tree. For example, root A with children a1 and
            // a2 followed by root B gives A=1, a1=2, a2=3, B=4. Roots are handled before their
            // children, so CheckFavoritItem can link each child to its root's favourite.
            int index = 0;
            var visibleItems = all.Where(i => i.IsVisible && i.ParentItem == null).OrderBy(i => i.DisplayIndex);
            foreach (ProgrammBereichItem item in visibleItems)
            {
                CheckFavoritItem(item);
                item.Favorit.Reihenfolge = ++index;
                if (!item.HasVisibleChildren) continue;
                // Children and grandchildren of the root are ordered together by DisplayIndex.
                // Grandchildren are numbered as if they sat directly under the root.
                foreach (ProgrammBereichItem child in all.Where(i => i.IsVisible && i.ParentItem != null && (i.ParentItem == item || i.ParentItem.ParentItem == item)).OrderBy(i => i.DisplayIndex))
                {
                    CheckFavoritItem(child);
                    child.Favorit.Reihenfolge = ++index;
                    if (child.Bereich == null || !_kontoBereiche.Contains(child.Bereich.Value)) continue;
                    int kontoId;
                    if (int.TryParse(child.CommandParameter, out kontoId))
                    {
                        var konto = UnitOfWork.GetRepository<Konto>().FirstOrDefault(k => k.KontoID == kontoId);
                        if (konto != null)
                        {
                            konto.Favorit = true;
                        }
                    }
                }
            }

            // The save depends only on the favourite set being modified. Changes made to Konto
            // flags are written together with it.
            if (_favoriten.IsModified)
            {
                UnitOfWork.Save();
            }
        }

        /// <summary>
        /// Makes sure an item has a backing favourite and copies OpenOnStart into AutoFavorit. A
        /// new favourite takes its area or function, its group, its parameter, and its caption only
        /// when that caption differs from the default header. It is linked to the favourite of the
        /// topmost ancestor.
        /// </summary>
        private void CheckFavoritItem(ProgrammBereichItem item)
        {
            string defaultCaption;
            CustomizableBaseItem parentItem;
            ProgrammBereichItem parentBereichItem;

            if (item.Favorit == null)
            {
                // Intermediate nodes that have both a parent and children never get a favourite of
                // their own. Their children are linked to the root further down, so the stored
                // hierarchy has at most two levels.
                if (item.ParentItem != null && item.HasChildren) { return; }

                item.Favorit = _favoriten.CreateAndAddObject();
                defaultCaption = "";
                if (item.Bereich != null)
                {
                    item.Favorit.GruppeEnum = Gruppe(item.Bereich.Value);
                    item.Favorit.ProgrammBereich = item.Bereich.Value;
                    defaultCaption = Header(item.Bereich.Value);
                }
                else if (item.Funktion != null)
                {
                    item.Favorit.GruppeEnum = Gruppe(item.Funktion.Value);
                    item.Favorit.ProgrammFunktion = item.Funktion.Value;
                    defaultCaption = Header(item.Funktion.Value);
                }
                // Walks up to the topmost ancestor. For a grandchild under a report group, that is
                // the Auswertungen root, not the group.
                parentItem = item.ParentItem;
                while (parentItem != null)
                {
                    if (parentItem.ParentItem == null) break;
                    parentItem = parentItem.ParentItem;
                }
                parentBereichItem = parentItem as ProgrammBereichItem;
                if (parentBereichItem != null)
                {
                    item.Favorit.ParentFavorit = parentBereichItem.Favorit;
                }
                if (!string.IsNullOrEmpty(item.CommandParameter))
                {
                    item.Favorit.Parameter = item.CommandParameter;
                }
                if (item.Header != defaultCaption)
                {
                    item.Favorit.Caption = item.Header;
                }
                // Existing child favourites are re-parented to the new favourite, so children that
                // already had one are not left under a stale or missing parent.
                if (item.HasChildren)
                {
                    foreach (ProgrammBereichItem child in item.Children.OfType<ProgrammBereichItem>().Where(c => c.Favorit != null).ToList())
                    {
                        child.Favorit.ParentFavorit = item.Favorit;
                    }
                }
            }
            item.Favorit.AutoFavorit = item.OpenOnStart;
        }

        /// <summary>
        /// Builds the complete choice list for the favourites editor. Each item's visibility,
        /// order, caption and OpenOnStart come from its matching favourite, if there is one. The
        /// result is sorted by root header, while children keep their insertion order.
        /// </summary>
        public IEnumerable<ProgrammBereichItem> GetPossibleFavorits()
        {
            var result = new List<ProgrammBereichItem>();
            foreach (ProgrammBereiche bereich in Enum.GetValues(typeof(ProgrammBereiche)))
            {
                if (Available(bereich) && !DisabledProgrammBereiche.Contains(bereich))
                {
                    var item = new ProgrammBereichItem(bereich);
                    UpdateFavoritItem(item);
                    result.Add(item);
                }
            }
            var parent = result.FirstOrDefault(p => p.Bereich == ProgrammBereiche.Auswertungen);
            if (parent != null)
            {
                AddAuswertungen(parent);
            }
            AddKonten(result);

            parent = result.FirstOrDefault(p => p.Bereich == ProgrammBereiche.Zahlungsverkehr);
            if (parent != null)
            {
                AddZahlungsverkehr(parent, ProgrammBereiche.Zahlungsverkehr);
            }

            parent = result.FirstOrDefault(p => p.Bereich == ProgrammBereiche.Zahlungsverwaltung);
            if (parent != null)
            {
                AddZahlungsverwaltung(parent);
            }

            // KontenAktualisieren and Handyaufladen are left out here because AddZahlungsverkehr
            // already lists them under Zahlungsverkehr. Apart from those two, only functions that
            // Available approves appear.
            foreach (ProgrammGlobaleFunktionen funktion in Enum.GetValues(typeof(ProgrammGlobaleFunktionen)))
            {
                if (Available(funktion) && !DisabledGlobaleFunktionen.Contains(funktion) &&
                    funktion != ProgrammGlobaleFunktionen.KontenAktualisieren &&
                    funktion != ProgrammGlobaleFunktionen.Handyaufladen)
                {
                    var item = new ProgrammBereichItem(funktion);
                    UpdateFavoritItem(item);
                    result.Add(item);
                }
            }

            // Runs after all catalogue entries have been built, so only favourites that match none
            // of them are added as extra roots. CheckInvisibleParents then runs over the final
            // list.
            AppendExtraFavorits(result);
            CheckInvisibleParents(result);
            return result.OrderBy(i => i.Header);
        }

        /// <summary>
        /// Makes stored favourites with no catalogue entry stay editable by adding them as root
        /// items with their own caption and parameter. Favourites whose area is unavailable or
        /// disabled are not added.
        /// </summary>
        private void AppendExtraFavorits(List<ProgrammBereichItem> result)
        {
            var flat = MakeFlatList(result);
            var favorits = flat.Select(f => f.Favorit).ToList();
            foreach (var favorit in _favoriten.Where(f => !favorits.Contains(f)).ToList())
            {
                if (!Available(favorit.ProgrammBereich)) continue;
                if (DisabledProgrammBereiche.Contains(favorit.ProgrammBereich)) continue;

                var item = AddItemIntern(null, new ProgrammBereichItem(favorit.ProgrammBereich), favorit.Caption, favorit.Parameter);
                result.Add(item);
            }
        }

        /// <summary>
        /// A root without its own favourite would be hidden while a child favourite is still shown.
        /// Such roots are made visible so the child stays reachable in the editor.
        /// </summary>
        private void CheckInvisibleParents(List<ProgrammBereichItem> result)
        {
            foreach (var item in result.Where(item => !item.IsVisible && item.HasVisibleChildren).ToList())
            {
                item.IsVisible = true;
            }
        }

        /// <summary>
        /// Header and parameter must be set before UpdateFavoritItem, because the favourite lookup
        /// matches on them. A stored caption may then replace the header. The parent's Children
        /// list is created on first use.
        /// </summary>
        private ProgrammBereichItem AddItemIntern(ProgrammBereichItem gruppe, ProgrammBereichItem item, string caption, string parameter)
        {
            item.Header = caption;
            item.CommandParameter = parameter;
            UpdateFavoritItem(item);
            item.ParentItem = gruppe;
            if (gruppe != null)
            {
                if (gruppe.Children == null) { gruppe.Children = new List<CustomizableBaseItem>(); }
                gruppe.Children.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Adds one group node per report group, ordered by group name, and then each visible
        /// report with its model GUID as parameter. Guid.ToString gives the same default format
        /// that CheckAuswertungen parses.
        /// </summary>
        private void AddAuswertungen(ProgrammBereichItem gruppe)
        {
            var parameters = DataProviderContainer.Resolve<IAuswertungManager<AuswertungNeu>>().GetAvailableAuswertungParameter().Where(a => a.GroupVisible);
            foreach (var gruppenItem in parameters.GroupBy(ap => ap.Group).OrderBy(g => g.Key))
            {
                // A non-empty placeholder parameter keeps GetFavorit in the parameter branch, so a
                // group node never matches the parameterless Auswertungen root favourite.
                var newGruppe = AddItemIntern(gruppe, new ProgrammBereichItem(ProgrammBereiche.Auswertungen), gruppenItem.Key, "Dummy-Parameter");

                foreach (var parameter in gruppenItem)
                {
                    AddItemIntern(newGruppe, new ProgrammBereichItem(ProgrammBereiche.Auswertungen), parameter.Name, parameter.ModelId.ToString());
                }
            }
        }

        /// <summary>
        /// Lists active accounts (a null KontoAktiv counts as active), plus inactive ones still
        /// flagged as favourite. Each is placed under its area's root only if that root is in the
        /// list. Accounts of unmapped types, or whose area was skipped, do not appear.
        /// </summary>
        private void AddKonten(List<ProgrammBereichItem> gruppenListe)
        {
            foreach (var konto in UnitOfWork.GetRepository<Konto>().Where(k => (k.KontoAktiv ?? true) || (k.KontoAktiv == false && k.Favorit == true)))
            {
                bool ok;
                var bereich = GetProgrammBereichZuKontoTyp(konto.Kontotyp.AccountType, out ok);
                if (!ok) continue;
                var gruppe = gruppenListe.FirstOrDefault(p => p.Bereich == bereich);
                if (gruppe != null)
                {
                    AddItemIntern(gruppe, new ProgrammBereichItem(bereich), konto.Kontoname, konto.KontoID.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Each licensed transaction kind becomes a child of Zahlungsverkehr, with the enum name as
        /// parameter. TransactionType.UEB gives "UEB", the same literal CreateDefaultFavoriten
        /// stores, so both resolve to the same favourite.
        /// </summary>
        private void AddZahlungsverkehr(ProgrammBereichItem gruppe, ProgrammBereiche zahlungsverkehrBereich)
        {
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.InternetueberweisungListe))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(zahlungsverkehrBereich), "Standardüberweisung", TransactionType.UEB.ToString());
            }
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Dauerauftrag))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(zahlungsverkehrBereich), "Dauerauftrag", TransactionType.DAU.ToString());
            }
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Terminauftrag))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(zahlungsverkehrBereich), "Terminauftrag", TransactionType.TER.ToString());
            }
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Ausgabe))
            {
                // One licence flag controls both the expense and the income entry.
                AddItemIntern(gruppe, new ProgrammBereichItem(zahlungsverkehrBereich), "Ausgabe", "Ausgabe");
                AddItemIntern(gruppe, new ProgrammBereichItem(zahlungsverkehrBereich), "Einnahme", "Einnahme");
            }
            // These two entries are function items under an area parent. They need both the
            // transaction licence and function availability.
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Beleg) && Available(ProgrammGlobaleFunktionen.KontenAktualisieren))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(ProgrammGlobaleFunktionen.KontenAktualisieren), Header(ProgrammGlobaleFunktionen.KontenAktualisieren), "");
            }
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Prepaidhandy) && Available(ProgrammGlobaleFunktionen.Handyaufladen))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(ProgrammGlobaleFunktionen.Handyaufladen), Header(ProgrammGlobaleFunktionen.Handyaufladen), "");
            }
        }

        /// <summary>
        /// The parameters are the same literals CreateDefaultFavoriten uses, so default favourites
        /// match these items.
        /// </summary>
        private void AddZahlungsverwaltung(ProgrammBereichItem gruppe)
        {
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Dauerauftrag))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(ProgrammBereiche.Zahlungsverwaltung), "Daueraufträge", "Dauerauftraege");
            }
            if (LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Terminauftrag))
            {
                AddItemIntern(gruppe, new ProgrammBereichItem(ProgrammBereiche.Zahlungsverwaltung), "Terminaufträge", "Terminauftraege");
            }
        }

        private void UpdateFavoritItem(ProgrammBereichItem item)
        {
            UpdateFavoritItem(item, GetFavoritZuItem(item));
        }

        /// <summary>
        /// With a favourite, the item becomes visible and takes its order, parameter and
        /// OpenOnStart, plus its caption when one is stored. A null Reihenfolge gives DisplayIndex
        /// 0. Without a favourite, the item is hidden with DisplayIndex -1, which sorts before any
        /// stored order.
        /// </summary>
        private void UpdateFavoritItem(ProgrammBereichItem item, Favorit favorit)
        {
            item.Favorit = favorit;
            if (item.Favorit != null)
            {
                item.OpenOnStart = item.Favorit.AutoFavorit.GetValueOrDefault();
                if (!string.IsNullOrEmpty(item.Favorit.Caption))
                {
                    item.Header = item.Favorit.Caption;
                }
                item.CommandParameter = item.Favorit.Parameter;
                item.DisplayIndex = item.Favorit.Reihenfolge.GetValueOrDefault();
                item.IsVisible = true;
                item.OpenOnStart = item.Favorit.AutoFavorit.GetValueOrDefault();
            }
            else
            {
                item.IsVisible = false;
                item.DisplayIndex = -1;
                item.OpenOnStart = false;
            }

            // Filled only when the item has no header yet, so a header set by the caller or taken
            // from the favourite is kept.
            if (string.IsNullOrEmpty(item.Header))
            {
                if (item.Bereich != null)
                {
                    item.Header = Header(item.Bereich.Value);
                } else if (item.Funktion != null)
                {
                    item.Header = Header(item.Funktion.Value);
                }
            }

        }

        /// <summary>
        /// Area takes precedence over function. An item with neither yields no favourite.
        /// </summary>
        private Favorit GetFavoritZuItem(ProgrammBereichItem item)
        {
            if (item.Bereich != null)
            {
                return GetFavorit(item.Bereich.Value, item.Header, item.CommandParameter);
            }
            return item.Funktion != null ? GetFavorit(item.Funktion.Value, item.Header, item.CommandParameter) : null;
        }

        /// <summary>
        /// With no parameter, the first parameterless favourite of the area matches and the caption
        /// is ignored. With a parameter, both the parameter and the caption must match, unless the
        /// stored caption is empty. For example, ("Giro", "17") matches a favourite with parameter
        /// "17" and caption "Giro" or none, but not one captioned "Tagesgeld".
        /// </summary>
        private Favorit GetFavorit(ProgrammBereiche bereich, string caption, string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                return _favoriten.FirstOrDefault(f => f.ProgrammBereich == bereich && string.IsNullOrEmpty(f.Parameter));
            }
            return _favoriten.FirstOrDefault(f => f.ProgrammBereich == bereich && f.Parameter == parameter && (string.IsNullOrEmpty(f.Caption) || (f.Caption == caption)));
        }

        /// <summary>
        /// Same matching rules as the area overload, keyed on ProgrammFunktion.
        /// </summary>
        private Favorit GetFavorit(ProgrammGlobaleFunktionen funktion, string caption, string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                return _favoriten.FirstOrDefault(f => f.ProgrammFunktion == funktion && string.IsNullOrEmpty(f.Parameter));
            }
            return _favoriten.FirstOrDefault(f => f.ProgrammFunktion == funktion && f.Parameter == parameter && (string.IsNullOrEmpty(f.Caption) || (f.Caption == caption)));
        }

        /// <summary>
        /// Creates a root favourite and reads its order and auto-open flag from the "Favoriten"
        /// config section. The keys are configHeader plus "DisplayIndex" or "OpenOnStart", e.g.
        /// "KontenDisplayIndex". The defaults are the current set size and false.
        /// </summary>
        private Favorit CreateFavorit(ProgrammBereiche bereich, string configHeader = "")
        {
            if (string.IsNullOrEmpty(configHeader))
            {
                configHeader = Header(bereich);
            }
            Favorit favorit = _favoriten.CreateAndAddObject();
            favorit.GruppeEnum = Gruppe(bereich);
            favorit.ProgrammBereich = bereich;
            favorit.ParentFavorit = null;
            favorit.Reihenfolge = Config.GetIntProperty("Favoriten", configHeader + "DisplayIndex", _favoriten.Count);
            favorit.AutoFavorit = Config.GetBoolProperty("Favoriten", configHeader + "OpenOnStart", false);
            return favorit;
        }

        private Favorit CreateFavorit(ProgrammGlobaleFunktionen funktion, string configHeader = "")
        {
            if (string.IsNullOrEmpty(configHeader))
            {
                configHeader = Header(funktion);
            }
            Favorit favorit = _favoriten.CreateAndAddObject();
            favorit.GruppeEnum = Gruppe(funktion);
            favorit.ProgrammFunktion = funktion;
            favorit.ParentFavorit = null;
            favorit.Reihenfolge = Config.GetIntProperty("Favoriten", configHeader + "DisplayIndex", _favoriten.Count);
            favorit.AutoFavorit = Config.GetBoolProperty("Favoriten", configHeader + "OpenOnStart", false);
            return favorit;
        }

        /// <summary>
        /// A child copies the parent's area or function and uses its caption as the config key
        /// prefix, e.g. "StandardüberweisungDisplayIndex". ParentFavorit is overwritten after the
        /// root-style creation cleared it.
        /// </summary>
        private Favorit CreateFavorit(Favorit gruppe, string caption, string parameter)
        {
            Favorit favorit;
            if (gruppe.BereichTypEnum == ProgrammBereichTyp.Bereich)
            {
                favorit = CreateFavorit(gruppe.ProgrammBereich, caption);
            }
            else
            {
                favorit = CreateFavorit(gruppe.ProgrammFunktion, caption);
            }
            favorit.ParentFavorit = gruppe;
            favorit.Parameter = parameter;
            favorit.Caption = caption;
            return favorit;
        }

        /// <summary>
        /// Deletes every favourite and rebuilds the defaults, each behind a
        /// "&lt;header&gt;Visibility" config switch. Konten, Buchungen, Zahlungsverkehr, Adressen
        /// and Zahlungsverwaltung default to on, the rest to off. Licence availability is not
        /// checked here, so unavailable defaults are only filtered out when items are built.
        /// </summary>
        private void CreateDefaultFavoriten()
        {
            foreach (var favorit in _favoriten.ToList())
            {
                _favoriten.Delete(favorit);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Konten) + "Visibility", true))
            {
                CreateFavorit(ProgrammBereiche.Konten);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Buchungen) + "Visibility", true))
            {
                var gruppe = CreateFavorit(ProgrammBereiche.Buchungen);
                // Each account flagged as favourite becomes a child of Buchungen, whatever its
                // account type. CheckKonten later moves entries whose type maps to another area.
                foreach (var konto in UnitOfWork.GetRepository<Konto>().Where(k => k.Favorit == true))
                {
                    CreateFavorit(gruppe, konto.Kontoname, konto.KontoID.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Zahlungsverkehr) + "Visibility", true))
            {
                var gruppe = CreateFavorit(ProgrammBereiche.Zahlungsverkehr);
                CreateFavorit(gruppe, "Standardüberweisung", "UEB");
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Zahlungskalender) + "Visibility", false))
            {
                CreateFavorit(ProgrammBereiche.Zahlungskalender);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Adressen) + "Visibility", true))
            {
                CreateFavorit(ProgrammBereiche.Adressen);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Zahlungsverwaltung) + "Visibility", true))
            {
                var gruppe = CreateFavorit(ProgrammBereiche.Zahlungsverwaltung);
                CreateFavorit(gruppe, "Daueraufträge", "Dauerauftraege");
                CreateFavorit(gruppe, "Terminaufträge", "Terminauftraege");
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Onlinecenter) + "Visibility", false))
            {
                CreateFavorit(ProgrammBereiche.Onlinecenter);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Startseite) + "Visibility", false))
            {
                CreateFavorit(ProgrammBereiche.Startseite);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammGlobaleFunktionen.Datensicherung) + "Visibility", false))
            {
                CreateFavorit(ProgrammGlobaleFunktionen.Datensicherung);
            }
            if (Config.GetBoolProperty("Favoriten", Header(ProgrammBereiche.Onlineprotokoll) + "Visibility", false))
            {
                CreateFavorit(ProgrammBereiche.Onlineprotokoll);
            }
            // Saved immediately, so the defaults exist even if later steps in GetFavoriten fail.
            UnitOfWork.Save();
        }

        /// <summary>
        /// The Planen label depends on licensing. With Auswertungen and at least one of
        /// Zahlungskalender, Budget or Finanzprognose it reads "Auswerten &amp; Planen", with
        /// Auswertungen alone "Auswerten", otherwise "Planen".
        /// </summary>
        internal static string Header(ProgrammGruppe gruppe)
        {
            switch (gruppe)
            {
                case ProgrammGruppe.Unbekannt: return "Unbekannt";
                case ProgrammGruppe.Konten: return "Konten & Umsätze";
                case ProgrammGruppe.Planen:
                    if (Available(ProgrammBereiche.Auswertungen))
                    {
                        if (Available(ProgrammBereiche.Zahlungskalender) ||
                            Available(ProgrammBereiche.Budget) ||
                            Available(ProgrammBereiche.Finanzprognose))
                        {
                            return "Auswerten & Planen";
                        }
                        return "Auswerten";
                    }
                    return "Planen";
                case ProgrammGruppe.Haushalt: return "Haushalt & Leben";
                case ProgrammGruppe.Portfolio: return "Portfolio";
                case ProgrammGruppe.Verwaltung: return "Verwaltung";
                case ProgrammGruppe.Tools: return "Hilfsprogramme";
                case ProgrammGruppe.Sonstiges: return "Sonstiges";
                default: return "Sonstiges";
            }
        }
        /// <summary>
        /// These headers serve as default captions, as config key prefixes and as match values for
        /// stored captions. Changing one alters all three.
        /// </summary>
        internal static string Header(ProgrammBereiche bereich)
        {
            switch (bereich)
            {
                case ProgrammBereiche.Unbekannt: return "Unbekannt";
                case ProgrammBereiche.Startseite: return "Startseite";
                case ProgrammBereiche.Buchungen: return "Buchungen";
                case ProgrammBereiche.Konten: return "Konten";
                case ProgrammBereiche.Wertpapierdepot: return "Wertpapierdepot";
                case ProgrammBereiche.Onlinecenter: return "Onlinecenter";
                case ProgrammBereiche.Onlineprotokoll: return "Onlineprotokoll";
                case ProgrammBereiche.Adressen: return "Adressen";
                case ProgrammBereiche.Kategorien: return "Kategorien";
                case ProgrammBereiche.Regeln: return "Regeln";
                case ProgrammBereiche.Dokumente: return "Dokumente";
                case ProgrammBereiche.Budget: return "Budget";
                case ProgrammBereiche.Zahlungsverwaltung: return "Zahlungsverwaltung";
                case ProgrammBereiche.Finanzprognose: return "Finanzprognose";
                case ProgrammBereiche.Finanzierung: return "Finanzierung";
                case ProgrammBereiche.Auswertungen: return "Auswertungen";
                case ProgrammBereiche.Fahrzeugkosten: return "Fahrzeugkosten";
                case ProgrammBereiche.Wohnnebenkosten: return "Wohnnebenkosten";
                case ProgrammBereiche.Zahlungskalender: return "Zahlungskalender";
                case ProgrammBereiche.Zahlungsverkehr: return "Zahlungsverkehr";
                case ProgrammBereiche.Altersvorsorge: return "Altersvorsorge";
                case ProgrammBereiche.Devisen: return "Devisen";
                case ProgrammBereiche.Haushaltsplan: return "Haushaltsplan";
                case ProgrammBereiche.Termine: return "Termine";
                case ProgrammBereiche.Punkteübersicht: return "Punktebuchungen";
                case ProgrammBereiche.Sachwertdepot: return "Sachwertdepot";
                case ProgrammBereiche.Versicherungsdepot: return "Versicherungsdepot";
                case ProgrammBereiche.Ersteinrichtung: return "Ersteinrichtung";
                case ProgrammBereiche.Steuervorschau: return "Steuervorschau";
                case ProgrammBereiche.Webbrowser: return "Webbrowser";
                case ProgrammBereiche.Vertraege: return "Verträge";
                default: return bereich.ToString();
            }
        }
        /// <summary>
        /// Functions without an explicit label, including SchnellIpArchivieren whose case only
        /// breaks, fall back to the enum name.
        /// </summary>
        internal static string Header(ProgrammGlobaleFunktionen funktion)
        {
            switch (funktion)
            {
                case ProgrammGlobaleFunktionen.Unbekannt: return "Unbekannt";
                case ProgrammGlobaleFunktionen.Helpdesk: return "Helpdesk";
                case ProgrammGlobaleFunktionen.KontenAktualisieren: return "Konten aktualisieren";
                case ProgrammGlobaleFunktionen.NeueDatenbank: return "Neue Datenbank";
                case ProgrammGlobaleFunktionen.DatenbankÖffnen: return "Datenbank öffnen";
                case ProgrammGlobaleFunktionen.Hilfe: return "Hilfe";
                case ProgrammGlobaleFunktionen.NeueÜberweisung: return "Neue Überweisung";
                case ProgrammGlobaleFunktionen.NeuerBeleg: return "Neuer Beleg";
                case ProgrammGlobaleFunktionen.InternetEinstellungen: return "Internet-Einstellungen";
                case ProgrammGlobaleFunktionen.ProgrammEinstellungen: return "Programm-Einstellungen";
                case ProgrammGlobaleFunktionen.HinweiseZurAktualitaetsgarantie: return "Hinweise zur Aktualitätsgarantie";
                case ProgrammGlobaleFunktionen.Handbuch: return "Handbuch";
                case ProgrammGlobaleFunktionen.InfoZumProgramm: return "Info zum Programm";
                case ProgrammGlobaleFunktionen.Netviewer: return "Netviewer";
                case ProgrammGlobaleFunktionen.Forum: return "Forum";
                case ProgrammGlobaleFunktionen.SupportDialog: return "Support-Dialog";
                case ProgrammGlobaleFunktionen.ProgrammBeenden: return "Programm beenden";
                case ProgrammGlobaleFunktionen.NeuesKonto: return "Neues Konto";
                case ProgrammGlobaleFunktionen.DokumentErfassen: return "Dokument erfassen";
                case ProgrammGlobaleFunktionen.NeuerSpritbeleg: return "Tankbeleg erfassen";
                case ProgrammGlobaleFunktionen.NeueErinnerung: return "Neue Erinnerung";
                case ProgrammGlobaleFunktionen.KennwortAendern: return "Kennwort ändern";
                case ProgrammGlobaleFunktionen.Datensicherung: return "Datensicherung";
                case ProgrammGlobaleFunktionen.SicherheitsEinstellungen: return "Sicherheits-Einstellungen";
                case ProgrammGlobaleFunktionen.SchnellIpArchivieren: break;
                case ProgrammGlobaleFunktionen.Gehaltsrechner: return "Gehaltsrechner";
                case ProgrammGlobaleFunktionen.Bankenübersicht: return "Bankenübersicht";
                case ProgrammGlobaleFunktionen.Quittungsblock: return "Quittungsblock";
                case ProgrammGlobaleFunktionen.DatenbankSpeichernUnter: return "Datenbank speichern untern";
                case ProgrammGlobaleFunktionen.DatenbankUmbenennen: return "Datenbank umbenennen";
                case ProgrammGlobaleFunktionen.Import: return "Import";
                case ProgrammGlobaleFunktionen.VideoEinfuehrung: return "Video-Einführung";
                case ProgrammGlobaleFunktionen.Freischalten: return "Freischalten";
                case ProgrammGlobaleFunktionen.ProgrammAktualisierung: return "Progrmam aktualisieren";
                case ProgrammGlobaleFunktionen.BankingAktualisierung: return "Banking-Komponenten aktualisieren";
                case ProgrammGlobaleFunktionen.DemoDatenbankÖffnen: return "Demo-Datenbank öffnen";
                case ProgrammGlobaleFunktionen.SchnellerfassungIpAktivieren: return "Schnellerfassung aktivieren";
                case ProgrammGlobaleFunktionen.SchnellerfassungIpDeaktivieren: return "Schnellerfassung deaktivieren";
                case ProgrammGlobaleFunktionen.SchnellIpDatenuebernehmen: return "Datenübernahme aus Schnellerfassung";
                case ProgrammGlobaleFunktionen.Handyaufladen: return "Prepaid-Handy aufladen";
                case ProgrammGlobaleFunktionen.NeueEinnahmeBuchung: return "Neuer Einnahme-Beleg";
                case ProgrammGlobaleFunktionen.SetzeMaximieren: return "Vollbildmodus einschalten";
                case ProgrammGlobaleFunktionen.SetzeNormal: return "Vollbildmodus ausschalten";
                case ProgrammGlobaleFunktionen.SetzeToggleMaximieren: return "Vollbildmodus umschalten";
                case ProgrammGlobaleFunktionen.ProgrammSperren: return "Programm sperren";
                case ProgrammGlobaleFunktionen.LogdateienAnSupportSenden: return "Logdateien an den Support senden";
                case ProgrammGlobaleFunktionen.SchnellerfassungOnlineAktivieren: return "Online-Schnellerfassung aktivieren";
                case ProgrammGlobaleFunktionen.SchnellerfassungOnlineDeaktivieren: return "Online-Schnellerfassung deaktivieren";
                case ProgrammGlobaleFunktionen.LogdateienErzeugen: return "Logdateien erzeugen";
                case ProgrammGlobaleFunktionen.LogdateienErzeugenNicht: return "keine Logdateien erzeugen";
                case ProgrammGlobaleFunktionen.SoftwareUpdate: return "Programm aktualisieren (inkl. Updates für Setup)";
                case ProgrammGlobaleFunktionen.EBook_Geld_Verdienen_Verwalten_Vermehren: return "E-Book \"Geld verdienen, verwalten, vermehren\" (PDF)";
            }
            return funktion.ToString();
        }

        /// <summary>
        /// Returns the image resource key for an area. Areas without an image, including the cases
        /// that break, get an empty string.
        /// </summary>
        internal static string CollapsedImageKey(ProgrammBereiche bereich)
        {
            switch (bereich)
            {
                case ProgrammBereiche.Unbekannt: break;
                case ProgrammBereiche.Startseite: return "IMG_sub_startseite";
                case ProgrammBereiche.Buchungen: return "IMG_sub_buchungen";
                case ProgrammBereiche.Konten: return "IMG_sub_konten";
                case ProgrammBereiche.Wertpapierdepot: return "IMG_sub_wertpapierdepot";
                case ProgrammBereiche.Onlinecenter: return "IMG_sub_onlinecenter";
                case ProgrammBereiche.Onlineprotokoll: return "IMG_sub_onlineprotokoll";
                case ProgrammBereiche.Adressen: return "IMG_sub_adressen";
                case ProgrammBereiche.Kategorien: return "IMG_sub_kategorien";
                case ProgrammBereiche.Regeln: return "IMG_sub_regeln";
                case ProgrammBereiche.Dokumente: return "IMG_sub_dokumente";
                case ProgrammBereiche.Budget: return "IMG_sub_budget";
                case ProgrammBereiche.Zahlungsverwaltung: return "IMG_sub_zahlungsverwaltung";
                case ProgrammBereiche.Finanzprognose: return "IMG_sub_finanzprognose";
                case ProgrammBereiche.Finanzierung: return "IMG_sub_finanzierung";
                case ProgrammBereiche.Auswertungen: return "IMG_sub_auswertungen_pie";
                case ProgrammBereiche.Fahrzeugkosten: return "IMG_sub_fahrzeugkosten";
                case ProgrammBereiche.Wohnnebenkosten: return "IMG_sub_wohnnebenkosten";
                case ProgrammBereiche.Zahlungskalender: return "IMG_sub_zahlungskalender";
                case ProgrammBereiche.Zahlungsverkehr: return "IMG_sub_zahlungsverkehr";
                case ProgrammBereiche.Altersvorsorge: return "IMG_sub_altersvorsorge";
                case ProgrammBereiche.Devisen: return "IMG_sub_devisen";
                case ProgrammBereiche.Haushaltsplan: break;
                case ProgrammBereiche.Termine: return "IMG_sub_termine";
                case ProgrammBereiche.Punkteübersicht: return "IMG_sub_punktebuchungen";
                case ProgrammBereiche.Sachwertdepot: return "IMG_sub_sachwertdepot";
                case ProgrammBereiche.Versicherungsdepot: return "IMG_sub_versicherung";
                case ProgrammBereiche.Ersteinrichtung: break;
                case ProgrammBereiche.Steuervorschau: return "IMG_sub_steuervorschau";
                case ProgrammBereiche.Webbrowser: return "IMG_sub_internet";
                case ProgrammBereiche.Vertraege: return "IMG_sub_vertrag";
            }
            return string.Empty;
        }

        /// <summary>
        /// Only four functions have an image key. All others get an empty string.
        /// </summary>
        internal static string CollapsedImageKey(ProgrammGlobaleFunktionen funktion)
        {
            switch (funktion)
            {
                case ProgrammGlobaleFunktionen.Datensicherung: return "IMG_sub_datensicherung";
                case ProgrammGlobaleFunktionen.Gehaltsrechner: return "IMG_sub_gehaltsrechner";
                case ProgrammGlobaleFunktionen.Bankenübersicht: return "IMG_sub_bankenuebersicht";
                case ProgrammGlobaleFunktionen.Quittungsblock: return "IMG_sub_quittungsblock";
            }
            return string.Empty;
        }

        /// <summary>
        /// Licence gate for areas. Startseite, Buchungen, Konten and Zahlungsverkehr are always
        /// available, while Unbekannt, Haushaltsplan, Ersteinrichtung and any unlisted value never
        /// are.
        /// </summary>
        internal static bool Available(ProgrammBereiche bereich)
        {
            switch (bereich)
            {
                case ProgrammBereiche.Unbekannt: return false;
                case ProgrammBereiche.Startseite: return true;
                case ProgrammBereiche.Buchungen: return true;
                case ProgrammBereiche.Konten: return true;
                case ProgrammBereiche.Wertpapierdepot: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Wertpapierdepot);
                case ProgrammBereiche.Onlinecenter: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Online);
                case ProgrammBereiche.Onlineprotokoll: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Online);
                case ProgrammBereiche.Adressen: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Adressen);
                case ProgrammBereiche.Kategorien: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Budgetverwalter);
                case ProgrammBereiche.Regeln: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Buchungsetikettierungregeln);
                case ProgrammBereiche.Dokumente: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Dokumente);
                case ProgrammBereiche.Budget: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Budgetplanung);
                case ProgrammBereiche.Zahlungsverwaltung: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Zahlungsverwaltung);
                case ProgrammBereiche.Finanzprognose: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Finanzprognose);
                case ProgrammBereiche.Finanzierung: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Finanzierung);
                case ProgrammBereiche.Auswertungen: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Auswertungen);
                case ProgrammBereiche.Fahrzeugkosten: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Fahrzeugkosten);
                case ProgrammBereiche.Wohnnebenkosten: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Nebenkosten);
                case ProgrammBereiche.Zahlungskalender: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Zahlungskalender);
                case ProgrammBereiche.Zahlungsverkehr: return true;
                case ProgrammBereiche.Altersvorsorge: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Altersvorsorge);
                case ProgrammBereiche.Devisen: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Devisen);
                case ProgrammBereiche.Haushaltsplan: return false;
                case ProgrammBereiche.Termine: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Termine);
                case ProgrammBereiche.Punkteübersicht: return LicenseService.ProduktConfig.Features.IsAllowed(AccountTypes.Punkte);
                case ProgrammBereiche.Sachwertdepot: return LicenseService.ProduktConfig.Features.IsAllowed(AccountTypes.Sachwert);
                case ProgrammBereiche.Versicherungsdepot: return LicenseService.ProduktConfig.Features.IsAllowed(AccountTypes.Versicherung);
                case ProgrammBereiche.Ersteinrichtung: return false;
                // Besides the licence, this area also depends on the resolved model's Enabled
                // flag. It is the only availability check that resolves a service.
                case ProgrammBereiche.Steuervorschau:
                    if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Steuervorschau))
                    {
                        CheckSteuervorschauModel();
                        return _steuervorschauModel.Enabled;
                    }
                    return false;
                case ProgrammBereiche.Webbrowser: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Browser);
                case ProgrammBereiche.Vertraege: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Vertrag);
            }
            return false;
        }

        /// <summary>
        /// Resolves the service once and caches it in a static field, so every later call and
        /// instance reuses the same object.
        /// </summary>
        private static void CheckSteuervorschauModel()
        {
            if (_steuervorschauModel == null)
            {
                _steuervorschauModel = DataProviderContainer.Resolve<ISteuervorschauExtern>();
            }
        }

        /// <summary>
        /// Only the listed functions can ever be available. Every unlisted function, and
        /// SchnellIpDatenuebernehmen explicitly, returns false.
        /// </summary>
        internal static bool Available(ProgrammGlobaleFunktionen funktion)
        {
            switch (funktion)
            {
                case ProgrammGlobaleFunktionen.KontenAktualisieren: return LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Beleg);
                case ProgrammGlobaleFunktionen.Gehaltsrechner: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Gehaltsrechner);
                case ProgrammGlobaleFunktionen.Bankenübersicht: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Schalterfinder);
                case ProgrammGlobaleFunktionen.Quittungsblock: return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Quittungsblock);
                case ProgrammGlobaleFunktionen.SchnellIpDatenuebernehmen: return false;
                case ProgrammGlobaleFunktionen.Handyaufladen: return LicenseService.ProduktConfig.Features.IsAllowed(TransactionTypes.Prepaidhandy);
                case ProgrammGlobaleFunktionen.Datensicherung: return true;
            }
            return false;
        }

        /// <summary>
        /// Maps an area to the navigation group stored in a favourite's GruppeEnum. Unlisted areas
        /// go to Sonstiges.
        /// </summary>
        internal static ProgrammGruppe Gruppe(ProgrammBereiche bereich)
        {
            switch (bereich)
            {
                case ProgrammBereiche.Startseite: return ProgrammGruppe.Sonstiges;
                case ProgrammBereiche.Buchungen: return ProgrammGruppe.Konten;
                case ProgrammBereiche.Konten: return ProgrammGruppe.Konten;
                case ProgrammBereiche.Wertpapierdepot: return ProgrammGruppe.Portfolio;
                case ProgrammBereiche.Onlinecenter: return ProgrammGruppe.Konten;
                case ProgrammBereiche.Onlineprotokoll: return ProgrammGruppe.Sonstiges;
                case ProgrammBereiche.Adressen: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Kategorien: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Regeln: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Dokumente: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Budget: return ProgrammGruppe.Planen;
                case ProgrammBereiche.Zahlungsverwaltung: return ProgrammGruppe.Konten;
                case ProgrammBereiche.Finanzprognose: return ProgrammGruppe.Planen;
                case ProgrammBereiche.Finanzierung: return ProgrammGruppe.Haushalt;
                case ProgrammBereiche.Auswertungen: return ProgrammGruppe.Planen;
                case ProgrammBereiche.Fahrzeugkosten: return ProgrammGruppe.Haushalt;
                case ProgrammBereiche.Wohnnebenkosten: return ProgrammGruppe.Haushalt;
                case ProgrammBereiche.Zahlungskalender: return ProgrammGruppe.Planen;
                case ProgrammBereiche.Zahlungsverkehr: return ProgrammGruppe.Konten;
                case ProgrammBereiche.Altersvorsorge: return ProgrammGruppe.Haushalt;
                case ProgrammBereiche.Devisen: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Haushaltsplan: return ProgrammGruppe.Haushalt;
                case ProgrammBereiche.Termine: return ProgrammGruppe.Verwaltung;
                case ProgrammBereiche.Punkteübersicht: return ProgrammGruppe.Sonstiges;
                case ProgrammBereiche.Sachwertdepot: return ProgrammGruppe.Portfolio;
                case ProgrammBereiche.Versicherungsdepot: return ProgrammGruppe.Portfolio;
                case ProgrammBereiche.Ersteinrichtung: return ProgrammGruppe.Sonstiges;
                case ProgrammBereiche.Steuervorschau: return ProgrammGruppe.Tools;
                case ProgrammBereiche.Webbrowser: return ProgrammGruppe.Tools;
                case ProgrammBereiche.Vertraege: return ProgrammGruppe.Haushalt;
            }
            return ProgrammGruppe.Sonstiges;
        }
        /// <summary>
        /// Same mapping for global functions, with Sonstiges as fallback.
        /// </summary>
        internal static ProgrammGruppe Gruppe(ProgrammGlobaleFunktionen funktion)
        {
            switch (funktion)
            {
                case ProgrammGlobaleFunktionen.Helpdesk: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.NeueÜberweisung: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.NeuerBeleg: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.KontenAktualisieren: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.NeueDatenbank: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.DatenbankÖffnen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Hilfe: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.InternetEinstellungen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.ProgrammEinstellungen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.HinweiseZurAktualitaetsgarantie: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Handbuch: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.InfoZumProgramm: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Netviewer: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.Forum: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.SupportDialog: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.ProgrammBeenden: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.NeuesKonto: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.DokumentErfassen: return ProgrammGruppe.Verwaltung;
                case ProgrammGlobaleFunktionen.NeuerSpritbeleg: return ProgrammGruppe.Haushalt;
                case ProgrammGlobaleFunktionen.NeueErinnerung: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.KennwortAendern: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Datensicherung: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.SicherheitsEinstellungen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Gehaltsrechner: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.Bankenübersicht: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.Quittungsblock: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.DatenbankSpeichernUnter: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.DatenbankUmbenennen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.Import: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.VideoEinfuehrung: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.Freischalten: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.ProgrammAktualisierung: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.BankingAktualisierung: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.DemoDatenbankÖffnen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SchnellerfassungIpAktivieren: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.SchnellerfassungIpDeaktivieren: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.SchnellIpArchivieren: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SchnellIpDatenuebernehmen: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.Handyaufladen: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.NeueEinnahmeBuchung: return ProgrammGruppe.Konten;
                case ProgrammGlobaleFunktionen.SetzeMaximieren: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SetzeNormal: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SetzeToggleMaximieren: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.ProgrammSperren: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.LogdateienAnSupportSenden: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SchnellerfassungOnlineAktivieren: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.SchnellerfassungOnlineDeaktivieren: return ProgrammGruppe.Tools;
                case ProgrammGlobaleFunktionen.LogdateienErzeugen: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.LogdateienErzeugenNicht: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.EBook_Geld_Verdienen_Verwalten_Vermehren: return ProgrammGruppe.Sonstiges;
                case ProgrammGlobaleFunktionen.SoftwareUpdate: return ProgrammGruppe.Tools;
            }
            return ProgrammGruppe.Sonstiges;
        }

        /// <summary>
        /// The out flag separates a real mapping from the Buchungen fallback for unknown types.
        /// Callers must check it before using the returned area.
        /// </summary>
        internal static ProgrammBereiche GetProgrammBereichZuKontoTyp(AccountType kontoTyp, out bool result)
        {
            result = true;
            switch (kontoTyp)
            {
                case AccountType.Giro:
                case AccountType.Sparplan:
                case AccountType.Tagesgeld:
                case AccountType.Festgeld:
                case AccountType.Kapitalanlage:
                case AccountType.Kredit:
                case AccountType.Privatkredit:
                case AccountType.Baufinanzierung:
                case AccountType.Ratenkredit:
                case AccountType.KreditkarteDirect:
                case AccountType.Bauspar:
                case AccountType.Kreditkarte:
                case AccountType.Bargeld:
                case AccountType.Sonstige_Anlage:
                    return ProgrammBereiche.Buchungen;
                case AccountType.Versicherung:
                    return ProgrammBereiche.Versicherungsdepot;
                case AccountType.Sachwert:
                    return ProgrammBereiche.Sachwertdepot;
                case AccountType.Depot:
                    return ProgrammBereiche.Wertpapierdepot;
                case AccountType.Sammler:
                    return ProgrammBereiche.Punkteübersicht;
            }
            result = false;
            return ProgrammBereiche.Buchungen;
        }

        /// <summary>
        /// Builds a standalone item used to open an area with a parameter. It is not linked to any
        /// favourite, so its visibility, order and OpenOnStart keep their default values.
        /// </summary>
        public static ProgrammBereichItem GetProgrammBereichItemFuerAufruf(ProgrammBereiche programmBereich, string parameter)
        {
            ProgrammBereichItem item = new ProgrammBereichItem(programmBereich)
            {
                Modulname = Header(programmBereich),
                Header = Header(programmBereich),
                CommandParameter = parameter,
                CollapsedImageKey = CollapsedImageKey(programmBereich)
            };
            return item;
        }

        #endregion

        #region IDisposable

        private bool _disposed;
        /// <summary>
        /// The _disposed flag makes repeated calls a no-op. Clearing UnitOfWork unregisters the
        /// instance and unhooks the Disposing event before the favourite set is disposed. Managed
        /// state is released only when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    UnitOfWork = null;
                    _favoriten.Dispose();
                }
            }
        }

        /// <summary>
        /// GC.SuppressFinalize prevents the finalizer from running again after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes false, so a finalized instance skips unregistering and leaves the favourite set
        /// alone.
        /// </summary>
        ~LinksNavigationHelper()
        {
            Dispose(false);
        }
        #endregion
    }
}
