/*
 * Enum with one member, Altersvorsorge, whose implicit value is 0.
 */
namespace Rendazo.DalraNex.Services
{
    public enum TrackType
    {
        Altersvorsorge,
    }
}
