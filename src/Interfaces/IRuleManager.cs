using Rendazo.DalraNex.Services.Datenbankpflege;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The rules module: checks and restores the program's built-in booking rules.</summary>
    public interface IRuleManager
    {
        void CheckSystemRules(DbPflegeArgs args, out int count);
    }
}
