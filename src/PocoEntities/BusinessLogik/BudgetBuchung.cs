namespace Rendazo.DalraNex.Services.PocoEntities.BusinessLogik
{
    /// <summary>A forecast row of a budget's remainder in one interval.</summary>
    public class BudgetBuchung : AuswertungBuchung
    {
        /// <summary>The remainder after the forecast rows of all orders (true) or of real orders only (false).</summary>
        public bool WithPrognose { get; set; }

        public Budget Budget { get; set; }
    }
}
