namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Event wird aufgerufen, wenn der Status Expanded geändert wird
    /// </summary>
    /// <param name="expandedItem">Item, dessen Expanded-Status sich geändert hat</param>
    public delegate void ItemExpandedChanged(ProgrammBereichItem expandedItem);
}
