namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The subscription status of the licence; Professional and Silver are the older names.</summary>
    public enum RendazoDrmAboStatus
    {
        None,
        Subscription,
        SubscriptionExpired,
        Professional = Subscription,
        Silver = SubscriptionExpired
    }
}
