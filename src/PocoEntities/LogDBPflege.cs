/*
 * A database-maintenance log row; the static Log helper builds one through the given repository
 * and adds it there.
 */
using System;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A log row of the database maintenance.</summary>
    public class LogDBPflege : PocoBase
    {
        public int LogDBPflegeID { get; set; }

        /// <summary>The id of the row the entry is about.</summary>
        public int ReferenzID { get; set; }

        public string Text { get; set; }

        public LogDBPflegeTyp Typ { get; set; }

        public DateTime Datum { get; set; }

        /// <summary>
        /// Datum gets the local time of the call from DateTime.Now, and the id passed in is stored
        /// as ReferenzID, the row the entry is about.
        /// </summary>
        public static void Log(int id, string text, LogDBPflegeTyp typ, IEntityRepository<LogDBPflege> repository)
        {
            var log = repository.CreateObject();
            log.ReferenzID = id;
            log.Text = text;
            log.Typ = typ;
            log.Datum = DateTime.Now;
            repository.Add(log);
        }
    }
}
