/*
 * Tells whether exchange rates were added, deleted or changed, as rate-change events report.
 */
namespace Rendazo.DalraNex.Services.Interfaces
{
    public enum KursAction
    {
        Add,
        Delete,
        Change
    }
}
