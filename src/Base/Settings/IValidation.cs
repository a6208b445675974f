namespace Rendazo.DalraNex.Services.Base.Settings
{
    /// <summary>Checks the entries of a view before they are taken over.</summary>
    public interface IValidation
    {
    }
}
