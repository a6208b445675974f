/*
 * One licence feature value, passed to its own Features.IsAllowed overload.
 */
namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum BSEFeatures
    {
        OnlineverarbeitungBSE
    }
}
