/*
 * Members run from 0 to 7 in order, so an unset group reads as Unbekannt.
 */
namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The groups of the navigation.</summary>
    public enum ProgrammGruppe
    {
        Unbekannt,
        Konten,
        Planen,
        Haushalt,
        Portfolio,
        Verwaltung,
        Tools,
        Sonstiges
    }
}
