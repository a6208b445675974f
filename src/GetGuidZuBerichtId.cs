/*
 * Delegate mapping an int berichtId to a string.
 */
namespace Rendazo.DalraNex.Services
{
    public delegate string GetGuidZuBerichtId(int berichtId);
}
