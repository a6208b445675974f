/*
 * Maintenance task that removes the backup copy named in DbPflegeArgs.BackupFileName, which the
 * backup task sets. It deletes the copy only when the Args counters ExecuteExcept and ExecuteNOk
 * are both zero; otherwise it keeps the copy and logs its name. Progress is advanced once, before
 * that decision, matching Steps.
 */
using System;
using System.IO;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    /// <summary>
    /// Pflegeaufgabe "Datenbanksicherung löschen".
    /// </summary>
    public class DbPflegeBackupDone : DbPflegeItem
    {
        public DbPflegeBackupDone(DbPflegeArgs args):base(args)
        {
        }

        /// <summary>
        /// Name der Pflegeaufgabe.
        /// </summary>
        public override string Name
        {
            get { return "Datenbanksicherung löschen"; }
        }

        /// <summary>
        /// Ausführung der Pflegeaufgabe.
        /// </summary>
        /// <returns> Ergebnis der Ausführung.</returns>
        public override bool Execute()
        {
            Args.Utils.StepProgress();
            // Example: with ExecuteNOk = 2 the copy is kept and its name is written to the log
            // instead.
            if (Args.ExecuteExcept == 0 && Args.ExecuteNOk == 0)
            {
                DeleteBackup();
            }
            else
            {
                Args.Utils.DoLog("Es wurde eine Sicherung der vorherigen Datei mit dem Namen:{0}\"{1}\" angelegt.", Environment.NewLine, this.Args.BackupFileName);
            }

            return true;
        }

        /// <summary>
        /// A missing file is skipped, and a failing delete is only logged, so Execute still returns
        /// true.
        /// </summary>
        void DeleteBackup()
        {
            if (File.Exists(Args.BackupFileName))
            {
                try
                {
                    File.Delete(Args.BackupFileName);
                }
                catch (Exception ex)
                {
                    DefaultLogging.Log(ex);
                }
            }
        }

    /// <summary>
    /// Schritte der Pflegeaufgabe.
    /// </summary>
    public override int Steps
        {
            get { return 1; }
        }
    }
}
