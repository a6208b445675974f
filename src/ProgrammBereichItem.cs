/*
 * Represents one entry in a tree of program areas. The constructor used decides whether the entry
 * is an area, a global function or a display-only header. Expansion changes are raised through a
 * weakly held event. Turning on OpenOnStart also turns it on for the parent items, and may clear
 * it on sibling areas.
 */
namespace Rendazo.DalraNex.Services
{
	using System.Linq;
	using System.Windows;
	using Rendazo.DalraNex.Services.Base.Enums;
	using Rendazo.DalraNex.Services.BaseClasses;
	using Rendazo.DalraNex.Services.PocoEntities;
	using Rendazo.Utils.Classes;

	public class ProgrammBereichItem: CustomizableBaseItem
	{
		#region private members

		/// <summary>
		/// Holds the handlers for OnItemExpandedChanged, which the event accessors forward to;
		/// IsExpanded invokes its Target.
		/// </summary>
		private readonly RendazoWeakDelegate<ItemExpandedChanged> _weakItemExpandedChanged = new RendazoWeakDelegate<ItemExpandedChanged>();
		
		#endregion

		#region public events

		public event ItemExpandedChanged OnItemExpandedChanged
		{
			add { this._weakItemExpandedChanged.Add(value); }
			remove { this._weakItemExpandedChanged.Remove(value); }
		}

		#endregion

		#region public properties

		public string CollapsedImageKey { get; set; }

		

		public ProgrammBereichTyp Typ { get; set; }

		public ProgrammBereiche? Bereich { get; set; }

		public ProgrammGlobaleFunktionen? Funktion { get; set; }

		public string CommandParameter { get; set; }

		public string Modulname { get; set; }

		private bool _openOnStart;
		public bool OpenOnStart
		{
			get
			{
				return _openOnStart;
			}
			set
			{
				// Only a real change does anything, which also ends the upward recursion: setting
				// parent.OpenOnStart to true again does nothing once it is already true.
				if (this._openOnStart != value)
				{
					_openOnStart = value;
					// Any change of the flag, on or off, selects the item.
					this.IsSelected = true;
					if (value && this.VisibleItemsParentItem is ProgrammBereichItem)
					{
						var parent = this.VisibleItemsParentItem as ProgrammBereichItem;
						parent.OpenOnStart = true;
						// For example, turning on area A under a parent other than Module turns
						// off area B if B is already flagged. B's own setter then selects B, but
						// it does not recurse, because its new value is false.
						if (this.Typ == ProgrammBereichTyp.Bereich && parent.Bereich != ProgrammBereiche.Module)
						{
							foreach (var item in parent.Children.OfType<ProgrammBereichItem>().
								Where(c => c != this && c.OpenOnStart && c.Typ == ProgrammBereichTyp.Bereich))
							{
								item.OpenOnStart = false;
							}
						}
					}
					OnPropertyChanged();
				}
			}
		}

		public Favorit Favorit { get; set; }

		public object Content { get; set; }

		#endregion

		#region constructors
		#region public ProgrammBereichItem(ProgrammBereiche bereich)

		public ProgrammBereichItem(ProgrammBereiche bereich)
			: this()
		{
			this.Typ = ProgrammBereichTyp.Bereich;
			this.Bereich = bereich;
		}
		#endregion
		#region public ProgrammBereichItem(ProgrammGlobaleFunktionen funktion)

		public ProgrammBereichItem(ProgrammGlobaleFunktionen funktion)
			: this()
		{
			this.Typ = ProgrammBereichTyp.GlobaleFunktion;
			this.Funktion = funktion;
		}
		#endregion

		#region public ProgrammBereichItem(string header)

		/// <summary>
		/// This constructor does not chain to the parameterless one. NurAnzeige items never pass
		/// CanExecute.
		/// </summary>
		public ProgrammBereichItem(string header)
		{
			this.Typ = ProgrammBereichTyp.NurAnzeige;
			this.Header = header;
		}
		#endregion

		#region public ProgrammBereichItem()

		public ProgrammBereichItem()
		{
		}
		#endregion
		#endregion

		#region public bool IsExpanded {get;set;}

		public override bool IsExpanded
		{
			get
			{
				return base.IsExpanded;
			}

			set
			{
				// The old value is captured first, so listeners fire only when the value actually
				// changes.
				bool isExpandedOld = base.IsExpanded;
				base.IsExpanded = value;
				if (isExpandedOld != value)
				{
					// The ?. skips the call when Target yields null.
					this._weakItemExpandedChanged.Target?.Invoke(this);
				}
			}
		}
		#endregion

		public override string ToString()
		{
			return this.Header;
		}

		public bool CanExecute
		{
			get { return this.IsVisible && this.IsEnable && this.Typ != ProgrammBereichTyp.NurAnzeige; }
		}
	}
}
