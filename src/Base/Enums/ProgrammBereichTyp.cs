namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>What a navigation item or favourite calls: a section, a function (Funktion is the name the favourites use for GlobaleFunktion) or nothing.</summary>
    public enum ProgrammBereichTyp
    {
        Bereich,
        GlobaleFunktion,
        NurAnzeige,
        Funktion = GlobaleFunktion
    }
}
