/*
 * Internal event-style delegate taking a sender and LoadKursDatenArgs.
 */
namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
    internal delegate void LoadKursDaten(object sender, LoadKursDatenArgs args);
}
