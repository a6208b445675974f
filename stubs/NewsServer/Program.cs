// Stands in for the vendor's news SOAP web service (the Infocenter web service), which cannot be had. It answers
// the SOAP 1.1 operations the client NachrichtenSoapClient calls (GenerateGuid, HoleInfocenterStatus,
// HoleNachrichtenDalraNex) on 127.0.0.1 only, from a messages data file that is read again for every request.
// Usage: mono NewsServer.exe <port> <messagesFile>; it stops on Ctrl+C or when its standard input closes.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace NewsServer
{
    internal static class Program
    {
        private const string ServiceNamespace = "http://www.newsvendor.example/InfocenterWebService/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || port < 1 || port > 65535 || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: mono NewsServer.exe <port> <messagesFile>");
                return 2;
            }

            string messagesFile = Path.GetFullPath(args[1]);
            string prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                stop.Set();
            }) { IsBackground = true }.Start();
            new Thread(() => Serve(listener, messagesFile)) { IsBackground = true }.Start();

            Console.WriteLine("listening on " + prefix);
            stop.WaitOne();
            listener.Close();
            return 0;
        }

        private static void Serve(HttpListener listener, string messagesFile)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }

                try
                {
                    Answer(context, messagesFile);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try
                    {
                        Reply(context, 500, w => WriteFault(w, "soap:Server", ex.Message));
                    }
                    catch (Exception)
                    {
                        context.Response.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the operation from the SOAP body (its element name, as the SOAPAction header also says) and answers it.
        /// </summary>
        private static void Answer(HttpListenerContext context, string messagesFile)
        {
            XDocument request = XDocument.Load(context.Request.InputStream);
            XElement operation = request.Root?.Element(XName.Get("Body", SoapNamespace))?.Elements().FirstOrDefault();
            if (operation == null || operation.Name.NamespaceName != ServiceNamespace)
            {
                Reply(context, 500, w => WriteFault(w, "soap:Client", "Keine Operation im SOAP-Body."));
                return;
            }

            string name = operation.Name.LocalName;
            XDocument data = XDocument.Load(messagesFile);
            switch (name)
            {
                case "GenerateGuid":
                    Reply(context, 200, w => WriteResult(w, name, r => r.WriteString(Guid.NewGuid().ToString())));
                    break;
                case "HoleInfocenterStatus":
                    string produkt = Param(operation, "Produkt");
                    XElement status = data.Root.Elements("Status")
                        .FirstOrDefault(s => string.Equals((string)s.Attribute("Produkt"), produkt, StringComparison.OrdinalIgnoreCase));
                    if (status == null)
                    {
                        Reply(context, 500, w => WriteFault(w, "soap:Client", "Unbekanntes Produkt: " + produkt));
                        break;
                    }
                    int value = XmlConvert.ToInt32(status.Value.Trim());
                    Reply(context, 200, w => WriteResult(w, name, r => r.WriteString(XmlConvert.ToString(value))));
                    break;
                case "HoleNachrichtenDalraNex":
                    DataTable table = Nachrichten(data, operation);
                    // DataTable writes itself as the XmlSerializer expects it: schema, then diffgram.
                    Reply(context, 200, w => WriteResult(w, name, r => ((IXmlSerializable)table).WriteXml(r)));
                    break;
                default:
                    Reply(context, 500, w => WriteFault(w, "soap:Client", "Unbekannte Operation: " + name));
                    break;
            }
        }

        /// <summary>
        /// The stored messages the request asks for: those of its product (or of every product), of its banks (or of
        /// no bank), of its message set (NachrichtenBezeichnung, or none), leaving out the IDs in ClientNachrichten
        /// unless AlleNachrichtenFuerDerivat is "1". Columns 0 ID, 2 text, 7 from, 8 to, 9 days to show, 10 priority.
        /// </summary>
        private static DataTable Nachrichten(XDocument data, XElement operation)
        {
            string produkt = Param(operation, "Produkt");
            string bezeichnung = Param(operation, "NachrichtenBezeichnung");
            HashSet<string> bankCodes = Liste(Param(operation, "BLZ"));
            HashSet<string> bekannt = Param(operation, "AlleNachrichtenFuerDerivat") == "1"
                ? new HashSet<string>()
                : Liste(Param(operation, "ClientNachrichten"));

            var table = new DataTable("Nachrichten");
            foreach (string column in new[] { "ID", "Titel", "Text", "Produkt", "BLZ", "Bezeichnung", "Link" })
            {
                table.Columns.Add(column, typeof(string));
            }
            table.Columns.Add("Von", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
            table.Columns.Add("Bis", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
            table.Columns.Add("TageAnzeigen", typeof(int));
            table.Columns.Add("Prioritaet", typeof(int));

            foreach (XElement nachricht in data.Root.Elements("Nachricht"))
            {
                string nProdukt = (string)nachricht.Attribute("Produkt") ?? string.Empty;
                string nBlz = (string)nachricht.Attribute("BLZ") ?? string.Empty;
                string nBezeichnung = (string)nachricht.Attribute("Bezeichnung") ?? string.Empty;
                if ((nProdukt.Length > 0 && !string.Equals(nProdukt, produkt, StringComparison.OrdinalIgnoreCase))
                    || (nBlz.Length > 0 && !bankCodes.Contains(nBlz))
                    || !string.Equals(nBezeichnung, bezeichnung, StringComparison.OrdinalIgnoreCase)
                    || bekannt.Contains((string)nachricht.Attribute("ID") ?? string.Empty))
                {
                    continue;
                }

                DataRow row = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    string text = column.ColumnName == "Text" ? nachricht.Value.Trim() : (string)nachricht.Attribute(column.ColumnName);
                    if (string.IsNullOrEmpty(text))
                    {
                        row[column] = DBNull.Value;
                    }
                    else if (column.DataType == typeof(DateTime))
                    {
                        row[column] = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified);
                    }
                    else if (column.DataType == typeof(int))
                    {
                        row[column] = XmlConvert.ToInt32(text);
                    }
                    else
                    {
                        row[column] = text;
                    }
                }
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            return table;
        }

        private static string Param(XElement operation, string name)
        {
            return operation.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? string.Empty;
        }

        /// <summary>
        /// A ';'-separated list as the client sends it (empty entries dropped).
        /// </summary>
        private static HashSet<string> Liste(string value)
        {
            return new HashSet<string>(value.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0), StringComparer.OrdinalIgnoreCase);
        }

        private static void WriteResult(XmlWriter writer, string operation, Action<XmlWriter> writeValue)
        {
            writer.WriteStartElement(operation + "Response", ServiceNamespace);
            writer.WriteStartElement(operation + "Result", ServiceNamespace);
            writeValue(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static void WriteFault(XmlWriter writer, string code, string message)
        {
            writer.WriteStartElement("soap", "Fault", SoapNamespace);
            writer.WriteElementString("faultcode", string.Empty, code);
            writer.WriteElementString("faultstring", string.Empty, message);
            writer.WriteEndElement();
        }

        private static void Reply(HttpListenerContext context, int statusCode, Action<XmlWriter> writeBody)
        {
            var buffer = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = buffer.Length;
            buffer.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
