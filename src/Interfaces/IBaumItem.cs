using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>One category tree as menus and filters show it.</summary>
    public interface IBaumItem
    {
        Baum Baum { get; }

        bool Enabled { get; }

        bool Show { get; }

        string Bezeichnung { get; }

        string MenuHeader { get; }

        string ToolTip { get; }
    }
}
