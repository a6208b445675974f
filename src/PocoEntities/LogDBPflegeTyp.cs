/*
 * The kinds of database-maintenance log entries held in LogDBPflege.Typ. The members have no
 * explicit values, so each takes its position counted from zero (Buchung 0, Buchungen 1).
 * Inserting or reordering members therefore changes the numbers of all later ones.
 */
namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The kind of a log row of the database maintenance.</summary>
    public enum LogDBPflegeTyp
    {
        Buchung,
        Buchungen,
        Termin,
        Zahlungsverwaltung,
        Kategorien,
        Umbuchung,
        DokumentArtErstellt,
        DokumentKeywordErstellt,
        DokumentKeywordZuordnungErstellt,
        EmpfaengerZuordnungsPflege,
        EmpfaengerZuordnungsPflegeBuchung,
        EmpfaengerZuordnungsPflegeKorb,
        EmpfaengerTankbelege,
        EmpfaengerZuordnungsPflegeTerminen,
        GTLogDBDatabaseMaintenanceTypeBookingDeleted,
        GTLogDBDatabaseMaintenanceTypeBookingUpdated,
        GTLogDBDatabaseMaintenanceTypeBudgetDetailDeleted,
        GTLogDBDatabaseMaintenanceTypeBudgetZuordnungDeleted,
        GTLogDBDatabaseMaintenanceTypeBudgetDeleted,
        GTLogDBDatabaseMaintenanceTypeCategoryDeleted
    }
}
