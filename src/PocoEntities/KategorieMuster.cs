using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A template of a category of the fixed trees.</summary>
    public class KategorieMuster : PocoBase
    {
        public int KategorieMusterID { get; set; }

        public int? Typ { get; set; }

        public int? Ident { get; set; }

        public string Kategoriename { get; set; }
    }
}
