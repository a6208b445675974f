/*
 * Writes a heading to the log, preceded by a line break, that introduces the list of checks and
 * changes logged after it.
 */
namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    using Rendazo.DalraNex.LetsTrade.Constanten;
    using System;

    public class DbPflegeEinleitung : DbPflegeItem
    {
        public DbPflegeEinleitung(DbPflegeArgs args) : base(args)
        {
        }

        public override bool Execute()
        {
            this.Args.Utils.DoLog("{0}Folgende Prüfungen/Änderungen wurden durchgeführt:", Environment.NewLine);
            return true;
        }

        public override int Steps
        {
            get
            {
                // Zero because Execute makes no StepProgress calls.
                return 0;
            }
        }
    }
}
