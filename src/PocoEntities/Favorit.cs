using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A favourite of the navigation bar: a section or a function, with an optional caption and parameter.</summary>
    public class Favorit : PocoBase
    {
        private Favorit _parentFavorit;

        public int FavoritID { get; set; }

        public ProgrammBereiche ProgrammBereich { get; set; }

        public ProgrammGlobaleFunktionen ProgrammFunktion { get; set; }

        public ProgrammGruppe GruppeEnum { get; set; }

        public int? Reihenfolge { get; set; }

        public bool? AutoFavorit { get; set; }

        public string Caption { get; set; }

        public string Parameter { get; set; }

        public int? ParentFavoritID { get; set; }

        /// <summary>A function favourite calls a function, any other a section.</summary>
        public ProgrammBereichTyp BereichTypEnum =>
            ProgrammFunktion != ProgrammGlobaleFunktionen.Unbekannt ? ProgrammBereichTyp.Funktion : ProgrammBereichTyp.Bereich;

        public Favorit ParentFavorit
        {
            get => GetEntity(ParentFavoritID, _parentFavorit);
            set
            {
                _parentFavorit = value;
                ParentFavoritID = value?.FavoritID;
            }
        }

        /// <summary>The favourites nested under this one.</summary>
        public ICollection<Favorit> ChildFavoritSet => GetSet<Favorit>(f => f.ParentFavoritID == FavoritID);
    }
}
