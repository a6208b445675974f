/*
 * Maintenance task that copies the database through the auto-backup service from
 * FileAccessContainer. It stores the copy's file name in the shared DbPflegeArgs, where a later
 * task can read it to delete or report the copy. Execute advances progress once, matching Steps,
 * and returns true whenever it completes.
 */
using System.IO;
using Rendazo.DalraNex.Services.FileAccess;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    /// <summary>
    /// Pflegeaufgabe "Datenbank-Sicherung erstellen".
    /// </summary>
    public class DbPflegeBackup : DbPflegeItem
    {
        public DbPflegeBackup(DbPflegeArgs args) : base(args)
        {
        }

        /// <summary>
        /// Name der Pflegeaufgabe.
        /// </summary>
        public override string Name
        {
            get { return "Datenbanksicherung erstellen"; }
        }

        /// <summary>
        /// Ausführung der Pflegeaufgabe.
        /// </summary>
        /// <returns> Ergebnis der Ausführung.</returns>
        public override bool Execute()
        {
            MakeBackup();
            Args.Utils.StepProgress();
            return true;
        }

        /// <summary>
        /// Schritte der Pflegeaufgabe.
        /// </summary>
        public override int Steps
        {
            get { return 1; }
        }

        #region private methods:

        void MakeBackup()
        {
            using (IAutoBackup backup = FileAccessContainer.FileAccess.CreateAutoBackup())
            {
                backup.CreateCopy();
                // The name is read before the using block disposes the backup object, and it stays
                // in Args after this task ends.
                Args.BackupFileName = backup.CopyFilename;
            }
        }

        #endregion
    }
}
