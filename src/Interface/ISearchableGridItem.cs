/*
 * Minimal column view for search: visibility and bound property name.
 */
namespace Rendazo.DalraNex.Services.Interface
{
    public interface ISearchableGridItem
    {
        bool IsVisible { get; set; }

        string PropertyName { get; set; }
    }
}
