/*
 * Repairs the links between transfer bookings. Every booking that has a GegenBuchungID or a
 * GegenkontoID is compared with its counterpart, GegenBuchung, and one of four numbered cases
 * clears or sets a link or a counter-account. The changes are counted and the total is logged, and
 * the booking list lives only between Prepare and Cleanup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Datenbankpflege {
  public class DbPflegeUmbuchungen : DbPflegeItem {
    private List<Buchung> _buchungen;

    public DbPflegeUmbuchungen(DbPflegeArgs args) : base(args) {
    }

    public override string Name {
      get{ return "Umbuchungen werden geprüft"; }
    }

    public override int Steps {
      get { return 1; }
    }

    public override bool Execute() {
      Prepare();

      Args.Utils.StepProgress();
      int count = CheckUmbuchungen();

      Args.Utils.DoLog("{0} Umbuchungen", count);

      Cleanup();
      return true;
    }

    private void Prepare() {
      _buchungen = Args.Data.GetData<Buchung>().ToList();
    }

    private void Cleanup() {
      _buchungen.Clear();
    }

    /// <summary>
    /// The cases are tested in order and at most one applies per booking. A booking that has only a
    /// GegenkontoID and no counterpart is left unchanged.
    /// </summary>
    private int CheckUmbuchungen() {
      int count = 0;

      foreach(var buchung in _buchungen.Where(b => b.GegenBuchungID != null || b.GegenkontoID != null).ToList()) {
        var gegenBu = buchung.GegenBuchung;
        // Case 4: the ID points to a booking that cannot be found, so the dangling ID is cleared.
        if(gegenBu == null) {
          if(buchung.GegenBuchungID != null) {
            Args.Utils.LogDb(buchung.BuchungID, string.Format(CultureInfo.InvariantCulture, "(4) - GegenbuchungID von {0} zurückgesetzt", buchung.GegenBuchungID), LogDBPflegeTyp.Umbuchung);
            buchung.GegenBuchungID = null;
            count++;
          }
        } else if(gegenBu.GegenBuchungID != null && gegenBu.GegenBuchungID == buchung.BuchungID) {
          if(buchung.KontoID != gegenBu.GegenkontoID) {
            Args.Utils.LogDb(gegenBu.BuchungID, string.Format(CultureInfo.InvariantCulture, "(2) - GegenkontoID von {0} auf {1} geändert.", gegenBu.GegenkontoID, buchung.KontoID), LogDBPflegeTyp.Umbuchung);
            gegenBu.GegenkontoID = buchung.KontoID;
            count++;
          }
        } else if(gegenBu.GegenBuchungID != null && gegenBu.GegenBuchungID != buchung.BuchungID) {
          Args.Utils.LogDb(buchung.BuchungID, string.Format(CultureInfo.InvariantCulture, "(3) - GegenbuchungID von {0} zurückgesetzt", buchung.GegenBuchungID), LogDBPflegeTyp.Umbuchung);
          buchung.GegenBuchungID = null;
          count++;
        } else if(gegenBu.GegenBuchungID == null && buchung.KontoID == gegenBu.GegenkontoID) {
          Args.Utils.LogDb(gegenBu.BuchungID, string.Format(CultureInfo.InvariantCulture, "(1) - GegenbuchungID von {0} auf {1} geändert.", gegenBu.GegenBuchungID, buchung.BuchungID), LogDBPflegeTyp.Umbuchung);
          gegenBu.GegenBuchungID = buchung.BuchungID;
          count++;
        }
      }

      return count;
    }
  }
}
