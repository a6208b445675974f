/*
 * Bundles the parameters passed with a forecast command: a from/to date range, an Id with its
 * IsKontengruppe flag, a Kontengruppen value, and display and budget-kind options.
 */
using Rendazo.DalraNex.Services.Base.Enums;
using System;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Commands
{
   public class FinanzprognoseCommandArgs
   {
      public DateTime VonDatum { get; set; }
      public DateTime BisDatum { get; set; }
      public Int32 Id { get; set; }
      public Boolean IsKontengruppe { get; set; }
      public Boolean GegenbuchungenAnzeigen { get; set; }
      public Kontengruppen Kontengruppe { get; set; }
      public PrognoseBudgetsArt PrognoseBudgetsArt { get; set; }
   }
}
