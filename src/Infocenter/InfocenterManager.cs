/*
 * Fetches messages from a news service, fills in placeholders in their text, and merges them with
 * the Info rows already stored. The placeholder map is built once in the constructor from licence
 * and version data. Query opens its own unit of work and passes the stored message IDs and bank
 * data to the service. Each returned row becomes a TempMessage, which either updates a matching
 * stored entry or becomes a new one, saved or returned detached. Exceptions, including any thrown
 * by the cancellation callback, are logged and swallowed, so Query returns whatever it collected
 * up to that point.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using System;
using System.Data;

namespace Rendazo.DalraNex.Services.Infocenter
{
    public class InfocenterManager : IInfocenterManager
    {
        /// <summary>
        /// Maps placeholder tokens to the values substituted into message text. The values are
        /// fixed at construction, so %Datum% keeps the date from when this instance was created.
        /// </summary>
        private readonly Dictionary<string, string> _platzhalter;

        public InfocenterManager()
        {
            _platzhalter = new Dictionary<string, string>
            {
                {"%SerienNrFest%", LicenseService.Seriennummer},
                {"%AktuelleVersionFest%", Rendazo.Utils.Classes.Utils.GetVersion().ToString()},
                {"%Partner%", LicenseService.ProduktConfig.Partner},
                {"%Version%", Rendazo.Utils.Classes.Utils.GetVersion(Rendazo.Utils.Classes.Utils.GetExecuting())?.ToString() ?? ""},
                {"%ProduktLang%", LicenseService.ProduktConfig.ApplikationsName},
                {"%Produkt%", LicenseService.ProduktConfig.ProduktName},
                {"%ProduktKurz%", LicenseService.ProduktConfig.ProduktNameKurz},
                {"%Datum%", DateTime.Today.ToShortDateString()},
                {"%WKZ%", LicenseService.WKZ},
                {"%LTClient%", LicenseService.ProduktConfig.LTClient}
            };
        }

        /// <summary>
        /// Always returns a non-null result. checkCancellation is called between steps and may
        /// abort the query by throwing, which the catch block turns into a partial result.
        /// </summary>
        public QueryResult Query(bool queryAll, string testFile, bool saveNewInfos, NewsCenterService.BankParameter bankParameter,
            Action checkCancellation)
        {
            QueryResult queryResult = new QueryResult();
            try
            {
                checkCancellation?.Invoke();
                // The context name includes this instance's hash code, giving each manager its own
                // unit-of-work context.
                string context = "InfocenterManager" + GetHashCode();
                checkCancellation?.Invoke();
                // The using block disposes the unit of work on every exit, including cancellation
                // and errors.
                using (IUnitOfWork unitOfWorkNoLock = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork(context, NotificationMethod.None))
                {
                    checkCancellation?.Invoke();
                    IEntityRepository<Info> infoRep = unitOfWorkNoLock.GetRepository<Info>();
                    IEnumerable<string> receivedMessageIds = infoRep.Select(i => i.MessageID);
                    // An explicit bank parameter takes precedence; when it is null, all stored
                    // accounts are passed instead, typed as object.
                    object bankAccounts = (object)bankParameter ?? unitOfWorkNoLock.GetRepository<Konto>().GetAll();
                    DataTable newsTable = NewsCenterService.Instance.GetNews(bankAccounts, queryAll, receivedMessageIds, testFile);
                    List<TempMessage> tempMessages = new List<TempMessage>();
                    // A null table yields no messages, so the merge loop below does nothing.
                    IEnumerable<TempMessage> messageFromTable = TempMessageFactory.GetTempMessages(newsTable, _platzhalter);
                    tempMessages.AddRange(messageFromTable);

                    checkCancellation?.Invoke();
                    int newones = 0;

                    checkCancellation?.Invoke();
                    // Stored entries are loaded once before the loop, and every incoming message
                    // is matched against this list.
                    List<Info> storedInfos = infoRep.GetAll().ToList();
                    foreach (TempMessage tempMessage in tempMessages)
                    {
                        checkCancellation?.Invoke();
                        bool isInInfoTable = false;
                        bool infoTableContainsMessageId = false;
                        foreach (Info info in storedInfos)
                        {
                            checkCancellation?.Invoke();
                            // A stored "DefaultText" entry is no message of the service, so it is
                            // skipped and does not mark the incoming message as known.
                            if (String.Compare(info.MessageID, "DefaultText", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                continue;
                            }
                            // IDs are compared case-insensitively, so "ABC" matches a stored
                            // "abc".
                            if (String.Compare(info.MessageID, tempMessage.MessageId, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                infoTableContainsMessageId = true;
                                isInInfoTable = true;
                                break;
                            }
                        }

                        checkCancellation?.Invoke();

                        if (infoTableContainsMessageId)
                        {
                            // Matches case-insensitively, like the loop above.
                            Info info = storedInfos.FirstOrDefault(i => String.Compare(i.MessageID, tempMessage.MessageId, StringComparison.OrdinalIgnoreCase) == 0);
                            if (info != null)
                            {
                                // The text comparison ignores case, so a change only in case does
                                // not update the entry. When the text does differ, the stored text
                                // is HTML-decoded, whereas new entries store the text unchanged.
                                if (String.Compare(info.MessageText, tempMessage.MessageText, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    info.MessageText = System.Net.WebUtility.HtmlDecode(tempMessage.MessageText);
                                }
                                // A field that is missing from the response leaves the stored
                                // value untouched.
                                if (tempMessage.DateFrom.HasValue)
                                {
                                    if (info.DateFrom != tempMessage.DateFrom)
                                    {
                                        info.DateFrom = tempMessage.DateFrom;
                                    }
                                }
                                if (tempMessage.DateTo.HasValue)
                                {
                                    if (info.DateTo != tempMessage.DateTo)
                                    {
                                        info.DateTo = tempMessage.DateTo;
                                    }
                                }
                                if (tempMessage.DaysToShow.HasValue)
                                {
                                    if (info.DaysToShow != tempMessage.DaysToShow)
                                    {
                                        info.DaysToShow = tempMessage.DaysToShow;
                                    }
                                }
                                if (tempMessage.Priority.HasValue)
                                {
                                    if (info.Priority != tempMessage.Priority)
                                    {
                                        info.Priority = tempMessage.Priority;
                                    }
                                }

                                // Returns the tracked entity itself, so the caller sees the
                                // updated values.
                                queryResult.ReceivedMessages.Add(info);
                            }
                        }
                        checkCancellation?.Invoke();

                        // New messages are stored with Show and Hideable set to 1, and only stored
                        // ones are counted in NewOne.
                        if (!isInInfoTable && saveNewInfos)
                        {
                            Info info = unitOfWorkNoLock.CreateObject<Info>();
                            info.MessageID = tempMessage.MessageId;
                            info.MessageText = tempMessage.MessageText;
                            info.DateFrom = tempMessage.DateFrom;
                            info.DateTo = tempMessage.DateTo;
                            info.Show = 1;
                            info.Hideable = 1;
                            if (tempMessage.DaysToShow.HasValue)
                            {
                                info.DaysToShow = tempMessage.DaysToShow;
                            }
                            if (tempMessage.Priority.HasValue)
                            {
                                info.Priority = tempMessage.Priority;
                            }
                            infoRep.Add(info);
                            ++newones;
                        }
                        else if (!isInInfoTable)
                        {
                            // Without saving, new messages are handed back detached.
                            queryResult.ReceivedMessages.Add(new Info { MessageID = tempMessage.MessageId, MessageText = tempMessage.MessageText, DateFrom = tempMessage.DateFrom, DateTo = tempMessage.DateTo, DaysToShow = tempMessage.DaysToShow, Priority = tempMessage.Priority, Show = 1, Hideable = 1 });
                        }
                    }

                    checkCancellation?.Invoke();
                    // All updates and inserts are written in one save, and only if something
                    // changed.
                    if (unitOfWorkNoLock.Changed())
                    {
                        unitOfWorkNoLock.Save();
                    }
                    // Set only on the success path; after an exception NewOne stays 0.
                    queryResult.NewOne = newones;
                }
            }
            catch (Exception ex)
            {
                // A failure in logging is swallowed too, so Query itself does not throw.
                try
                {
                    DefaultLogging.Log(ex);
                }
                catch
                {
                    // ignored
                }
            }
            return queryResult;
        }
        public class QueryResult
        {
            public IList<Info> ReceivedMessages { get; }
            public int NewOne { get; set; }

            public QueryResult()
            {
                // The list is created here so callers never get null.
                ReceivedMessages = new List<Info>();
            }
        }

        #region Nested Classes [2]

        private static class TempMessageFactory
        {
            public static IEnumerable<TempMessage> GetTempMessages(DataTable table, Dictionary<string, string> platzhalter)
            {
                List<TempMessage> tmps = new List<TempMessage>();
                // A null table gives an empty list instead of throwing.
                if (table == null)
                {
                    return tmps;
                }
                foreach (DataRow row in table.Rows)
                {
                    tmps.Add(new TempMessage(row, platzhalter));
                }
                return tmps;
            }
        }

        private class TempMessage
        {
            public string MessageId { get; }
            public string MessageText { get; set; }
            public DateTime? DateFrom { get; }
            public DateTime? DateTo { get; }
            public int? DaysToShow { get; }
            public int? Priority { get; }

            /// <summary>
            /// Reads fixed column positions: 0 is the ID, 2 the text, 7 and 8 the dates, 9 the
            /// display days and 10 the priority. Values that fail to parse stay null, and the table
            /// needs at least eleven columns or the indexer throws.
            /// </summary>
            public TempMessage(DataRow row, Dictionary<string, string> platzhalterDict)
            {
                if (row == null)
                {
                    // A null row leaves every property null.
                    return;
                }
                if (row[0] != null)
                {
                    MessageId = row[0].ToString();
                }
                if (row[2] != null)
                {
                    MessageText = row[2].ToString();
                    // Placeholders are replaced as soon as the text is read, so all later
                    // comparisons and stores use the substituted text.
                    CheckWildcards(platzhalterDict);
                }
                if (row[7] != null && DateTime.TryParse(row[7].ToString(), out DateTime from))
                {
                    DateFrom = from;
                }
                if (row[8] != null && DateTime.TryParse(row[8].ToString(), out DateTime to))
                {
                    DateTo = to;
                }
                if (row[9] != null && int.TryParse(row[9].ToString(), out int daysToShow))
                {
                    DaysToShow = daysToShow;
                }
                if (row[10] != null && int.TryParse(row[10].ToString(), out int priority))
                {
                    Priority = priority;
                }
            }

            private void CheckWildcards(Dictionary<string, string> platzhalterDict)
            {
                if (platzhalterDict == null)
                {
                    return;
                }
                foreach (KeyValuePair<string, string> kvp in platzhalterDict)
                {
                    // Replaces every occurrence of a token. For example, "Stand %Datum%" becomes
                    // "Stand " followed by the short date, and a token whose value is null is
                    // removed from the text.
                    if (MessageText.Contains(kvp.Key))
                    {
                        MessageText = MessageText.Replace(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        #endregion
    }
}
