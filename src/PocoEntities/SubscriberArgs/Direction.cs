/*
 * The conversion direction for WaehrungsCalculatorPublishArgs: foreign to home currency, or home
 * to foreign.
 */
namespace Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs
{
    public enum Direction
    {
        FremdZuHaus,
        HausZuFremd
    }
}
