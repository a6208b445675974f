/*
 * Named maintenance item with arguments, a step count and a bool-returning Execute.
 */
namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public interface IDbPflegeItem
    {
        bool Execute();

        string Name { get; }

        DbPflegeArgs Args { get; }

        int Steps { get; }
    }
}
