namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The tax preview module, handed in by the program.</summary>
    public interface ISteuervorschauExtern
    {
        /// <summary>The id of the current tax year.</summary>
        int GetCurrentSteuerjahr();

        /// <summary>True when the tax preview can run now.</summary>
        bool Enabled { get; }
    }
}
