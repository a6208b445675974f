using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>One category tree as menus and filters show it.</summary>
    public interface IBaumItem
    {
        Baum Baum { get; }

        bool Enabled { get; }

        bool Show { get; set; }

        string Bezeichnung { get; set; }

        string MenuHeader { get; }

        string ToolTip { get; }
    }
}
