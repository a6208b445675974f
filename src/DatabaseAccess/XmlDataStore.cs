/*
 * Maps entity types to columns by reflection, cached per type, and converts their values to and
 * from culture-invariant text. XmlDataStore holds the committed rows of each table as id-sorted
 * maps of column texts, the highest id per table and the units of work opened on it. Open fills it
 * from the data file or from an embedded template; units read copies through GetRows and get ids
 * from ReserveId, both under SyncRoot. Put, Remove and Write take no lock themselves;
 * UnitOfWork.Save calls them while holding SyncRoot, and Write rewrites the whole file on each
 * call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.DatabaseAccess
{
    /// <summary>The columns of an entity type: its public read-write properties of simple types.</summary>
    internal class EntityTypeInfo
    {
        /// <summary>
        /// One instance per entity type, built on first use and shared by all threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, EntityTypeInfo> Infos = new ConcurrentDictionary<Type, EntityTypeInfo>();

        private EntityTypeInfo(Type type)
        {
            TableName = type.Name;
            // Properties declared on PocoBase itself and those marked NotMapped are no columns, so
            // they are never stored or compared.
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.DeclaringType != typeof(PocoBase) && IsSimple(p.PropertyType)
                            && p.GetCustomAttribute<NotMappedAttribute>() == null)
                .ToArray();
            // The key is the column marked [Key], else the one named after the type plus "ID",
            // ignoring case; e.g. type Order uses OrderID or OrderId. Without either, First throws
            // and the type cannot be used.
            Key = Columns.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null)
                  ?? Columns.First(p => string.Equals(p.Name, TableName + "ID", StringComparison.OrdinalIgnoreCase));
        }

        public string TableName { get; }

        public PropertyInfo Key { get; }

        public PropertyInfo[] Columns { get; }

        public static EntityTypeInfo Get(Type type)
        {
            return Infos.GetOrAdd(type, t => new EntityTypeInfo(t));
        }

        public Dictionary<string, string> ReadValues(object entity)
        {
            // A new dictionary on each call, keyed by property name, with null for null values.
            return Columns.ToDictionary(c => c.Name, c => ToText(c.GetValue(entity)));
        }

        public void WriteValues(object entity, IDictionary<string, string> values)
        {
            foreach (var column in Columns)
            {
                // A column missing from the values gets null text, which sets the default: 0 for
                // an int, null for a string or an int?.
                values.TryGetValue(column.Name, out var text);
                column.SetValue(entity, FromText(text, column.PropertyType));
            }
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                   || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static string ToText(object value)
        {
            // DateTime and enums are also IFormattable, so they are matched first to get the
            // round-trip date and the plain number; e.g. an enum member with value 2 is stored as
            // "2". The IFormattable case writes a decimal 1.5 as "1.5" under any culture.
            switch (value)
            {
                case null: return null;
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                case byte[] b: return Convert.ToBase64String(b);
                case Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static object FromText(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (text == null)
            {
                // Null text gives the default for non-nullable value types and null for nullable
                // ones, strings and byte arrays.
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            type = underlying ?? type;
            if (type == typeof(string)) return text;
            if (type == typeof(DateTime)) return DateTime.ParseExact(text, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(byte[])) return Convert.FromBase64String(text);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.ToObject(type, long.Parse(text, CultureInfo.InvariantCulture));
            // Other types, such as int, bool or decimal, go through Convert.ChangeType; text that
            // does not parse throws.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One data file: the committed rows of each entity type, kept as column texts and written as XML on every
    /// commit. The units of work opened on it share it.
    /// </summary>
    public class XmlDataStore
    {
        /// <summary>
        /// Table name, then id, then column name to text; sorted by id, so rows are written to the
        /// file and handed out in id order.
        /// </summary>
        private readonly Dictionary<string, SortedDictionary<int, Dictionary<string, string>>> _tables =
            new Dictionary<string, SortedDictionary<int, Dictionary<string, string>>>();
        /// <summary>
        /// The highest id reserved or stored per table, saved as LetzteId, so an id freed by a
        /// delete is not handed out again. Example: rows 1 to 5, row 5 deleted and saved; LetzteId
        /// stays 5 and the next id is 6.
        /// </summary>
        private readonly Dictionary<string, int> _lastIds = new Dictionary<string, int>();
        private readonly List<UnitOfWork> _unitsOfWork = new List<UnitOfWork>();

        private XmlDataStore(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        internal object SyncRoot { get; } = new object();

        /// <summary>Reads the data file, or creates one with the reference rows of the template NeueDatei.xml when there is none.</summary>
        public static XmlDataStore Open(string fileName)
        {
            // The full path keeps the file name fixed if the current directory changes later.
            var store = new XmlDataStore(Path.GetFullPath(fileName));
            if (File.Exists(store.FileName))
            {
                store.Read(XDocument.Load(store.FileName));
            }
            else
            {
                // The template is a resource scoped to this type's namespace; the new file is
                // written at once so it exists from opening on.
                using (var template = typeof(XmlDataStore).Assembly.GetManifestResourceStream(typeof(XmlDataStore), "NeueDatei.xml"))
                {
                    store.Read(XDocument.Load(template));
                }
                store.Write();
            }
            return store;
        }

        private void Read(XDocument document)
        {
            // Expects Tabelle elements with Name and LetzteId attributes and Zeile rows with an Id
            // attribute and one child element per non-null column; a missing attribute makes the
            // int cast throw.
            foreach (var table in document.Root.Elements("Tabelle"))
            {
                var name = (string)table.Attribute("Name");
                _lastIds[name] = (int)table.Attribute("LetzteId");
                var rows = GetTable(name);
                foreach (var row in table.Elements("Zeile"))
                {
                    // A repeated Id replaces the earlier row.
                    rows[(int)row.Attribute("Id")] = row.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value);
                }
            }
        }

        internal List<Dictionary<string, string>> GetRows(string table)
        {
            lock (SyncRoot)
            {
                // Each row is copied, so callers may change their dictionaries without touching
                // the store.
                return GetTable(table).Values.Select(r => new Dictionary<string, string>(r)).ToList();
            }
        }

        /// <summary>A fresh id of the table, unique over all units of work.</summary>
        internal int ReserveId(string table)
        {
            lock (SyncRoot)
            {
                _lastIds.TryGetValue(table, out var last);
                // The next id is one above both the recorded last id and the highest stored key:
                // with LetzteId 7 and rows up to 9 it returns 10, and an empty unknown table gives
                // 1. The raised value reaches the file only with the next Write.
                last = Math.Max(last, GetTable(table).Keys.DefaultIfEmpty(0).Max()) + 1;
                _lastIds[table] = last;
                return last;
            }
        }

        internal void Register(UnitOfWork unitOfWork)
        {
            lock (SyncRoot)
            {
                _unitsOfWork.Add(unitOfWork);
            }
        }

        internal void Unregister(UnitOfWork unitOfWork)
        {
            lock (SyncRoot)
            {
                _unitsOfWork.Remove(unitOfWork);
            }
        }

        internal List<UnitOfWork> OtherUnitsOfWork(UnitOfWork unitOfWork)
        {
            lock (SyncRoot)
            {
                // A copy, so callers iterate without holding the lock.
                return _unitsOfWork.Where(u => u != unitOfWork).ToList();
            }
        }

        internal void Put(string table, int id, Dictionary<string, string> values)
        {
            // Keeps the dictionary as given and raises the table's last id to at least this id.
            GetTable(table)[id] = values;
            _lastIds.TryGetValue(table, out var last);
            _lastIds[table] = Math.Max(last, id);
        }

        internal void Remove(string table, int id)
        {
            // A missing id is ignored, and the last id is kept.
            GetTable(table).Remove(id);
        }

        internal void Write()
        {
            // Null column values are left out; on reading they come back absent and are set to
            // null or the default.
            var root = new XElement("DalraNexDaten",
                _tables.Select(t => new XElement("Tabelle",
                    new XAttribute("Name", t.Key),
                    new XAttribute("LetzteId", _lastIds.TryGetValue(t.Key, out var last) ? last : 0),
                    t.Value.Select(r => new XElement("Zeile",
                        new XAttribute("Id", r.Key),
                        r.Value.Where(c => c.Value != null).Select(c => new XElement(c.Key, c.Value)))))));
            // Writing to a temp file first leaves the old file in place if serializing fails.
            var temp = FileName + ".tmp";
            new XDocument(root).Save(temp);
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            File.Move(temp, FileName);
        }

        private SortedDictionary<int, Dictionary<string, string>> GetTable(string table)
        {
            // Creates an empty table on first use, so an unknown table name reads as empty and is
            // written to the file from then on.
            if (!_tables.TryGetValue(table, out var rows))
            {
                rows = new SortedDictionary<int, Dictionary<string, string>>();
                _tables[table] = rows;
            }
            return rows;
        }
    }
}
