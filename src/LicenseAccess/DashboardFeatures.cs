/*
 * One dashboard licence feature, checked by its own Features.IsAllowed overload.
 */
namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum DashboardFeatures
    {
        MehrereDashboardSeiten
    }
}
