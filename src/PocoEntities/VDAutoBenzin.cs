using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A fuel receipt of a vehicle.</summary>
    public class VDAutoBenzin : PocoBase
    {
        private const int TankstelleLaenge = 50;

        public int VDAutoBenzinID { get; set; }

        public int? TankstelleID { get; set; }

        public string Tankstelle { get; set; }

        public int? AdresseID { get; set; }

        /// <summary>Sets the station name, cut to the column's length.</summary>
        public void SetTankstelleSafe(string tankstelle)
        {
            Tankstelle = tankstelle != null && tankstelle.Length > TankstelleLaenge ? tankstelle.Substring(0, TankstelleLaenge) : tankstelle;
        }
    }
}
