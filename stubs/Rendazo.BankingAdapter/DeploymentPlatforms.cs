// Stand-in for the maker's banking adapter library Rendazo.BankingAdapter, which cannot be had: the server
// platforms its online services can be pointed at.
namespace Rendazo.BankingAdapter
{
    public enum FinanzblickDeploymentPlatform
    {
        Production
    }

    public enum MobseDeploymentPlatform
    {
        Production,
        Test
    }
}
