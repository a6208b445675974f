namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>A booking row of the evaluations.</summary>
    public interface IAuswertungBuchung
    {
    }
}
