namespace Rendazo.DalraNex.Services.Base.Settings
{
    /// <summary>Why entries are checked.</summary>
    public enum ValidationReason
    {
    }
}
