namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A booking of a depot; names the type of the depot booking list.</summary>
    public class DepotBuchung
    {
    }
}
