namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The payment reminders (Zahlungserinnerung) module, handed in by the program.</summary>
    public interface IZeManager
    {
        /// <summary>True when payment reminders are active for the open database.</summary>
        bool DatabaseActive { get; }
    }
}
