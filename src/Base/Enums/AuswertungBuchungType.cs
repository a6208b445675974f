namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a scheduled order (Termin.Type).</summary>
    public enum AuswertungBuchungType
    {
        Sammelueberweisungsposition = 1
    }
}
