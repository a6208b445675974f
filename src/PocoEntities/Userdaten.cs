using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A database-scoped setting: module (Gruppe), key (Eintrag) and value as text.</summary>
    public class Userdaten : PocoBase
    {
        public int UserdatenID { get; set; }

        public string Gruppe { get; set; }

        public string Eintrag { get; set; }

        public string Wert { get; set; }
    }
}
