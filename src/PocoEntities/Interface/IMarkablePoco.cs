namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>An entity that can carry a mark and a reminder.</summary>
    public interface IMarkablePoco
    {
        Kennzeichnung Kennzeichnung { get; }

        Erinnerung Erinnerung { get; }
    }
}
