/*
 * Carries a Konto and a TerminArt together as one command argument object.
 */
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Commands
{
   public class ActivateZahlungsverwaltungArg
   {
      public Konto Konto { get; set; }
      public TerminArt TerminArt { get; set; }
   }
}
