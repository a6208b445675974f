namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>The ids of the program's hints.</summary>
    public static class HinweisKonstanten
    {
    }
}
