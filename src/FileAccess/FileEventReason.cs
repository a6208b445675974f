namespace Rendazo.DalraNex.Services.FileAccess
{
    public enum FileEventReason
    {
        AfterOpen,
        BeforeClose
    }
}
