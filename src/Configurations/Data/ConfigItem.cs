/*
 * Represents one configuration setting, identified by Module and Key, with a Scope and an
 * arbitrary Value, and converts it to and from XML elements and Userdaten rows. When writing, the
 * value becomes a child element named after its runtime type, or a Collection or
 * ObservableCollection element whose items are named after their types. When reading, that element
 * name is resolved back to a type and its text is parsed. CreateFromElement is the entry point for
 * reading, SaveToXmlDocument for writing, and SaveToDatabase merges the value into a row list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Configurations.Data
{
   [Serializable]
   [System.Diagnostics.DebuggerDisplay("Module={Module}, Key={Key}, Value={Value}, Scope={Scope}")]
   public class ConfigItem
   {
      #region Properties

      /// <summary>
      /// XmlSerializer does not store this property. The manual XML writer stores it as an
      /// attribute instead, and the constructors default it to Machine.
      /// </summary>
      [XmlIgnore]
      public Config.Scope Scope { get; set; }

      public string Module { get; set; }
      public string Key { get; set; }
      public object Value { get; set; }

      #endregion Properties

      #region Constructors

      /// <summary>
      /// Konstruktor für die XML-Serialisierung
      /// </summary>
      public ConfigItem()
      {
         Scope = Config.Scope.Machine;
      }

      /// <summary>
      /// Konstruktor für eigene Settings
      /// </summary>
      public ConfigItem(Config.Scope scope, string module, string key, object value)
         : this()
      {
         Scope = scope;
         Module = module;
         Key = key;
         Value = value;
      }

      #region HelperMethoden

      /// <summary>
      /// Liefert eine Instanz von Type t, die mittels <paramref name="value"/> initialisiert wird.
      /// </summary>
      private static object GetFromString(Type t, string value)
      {
         // Any type that a string can be assigned to, such as string or object, gets the text
         // unchanged.
         if (t != null && t.IsAssignableFrom(typeof(String)))
         {
            return value;
         }
         else if ((t != null) && (typeof(ValueType).IsAssignableFrom(t)))
         {
            // For value types, the first two-parameter TryParse that reflection lists is called
            // statically, and its out value is placed in parameters[1]. A failed parse still
            // returns that out value, for example 0 for Int32 from "abc". Other types, and value
            // types without such a method, give null.
            foreach (MethodInfo mi in t.GetMethods())
            {
               ParameterInfo[] pi = mi.GetParameters();
               if (mi.Name == "TryParse" && pi.Length == 2)
               {
                  object[] parameters = {value, null};
                  mi.Invoke(null, parameters);
                  return parameters[1];
               }
            }
         }
         return null;
      }

      #endregion HelperMethoden

      /// <summary>
      /// Liefert eine <see cref="ConfigItem"/>, initialisiert mit <paramref name="element"/>. Kann null liefern.
      /// </summary>
      internal static ConfigItem CreateFromElement(XmlElement element)
      {
         // A missing Scope attribute means Machine, and the attribute text is matched against
         // Config.Scope names case-insensitively.
         XmlAttribute scopeAttribute = element.Attributes["Scope"];
         Config.Scope scope = Config.Scope.Machine;
         if (scopeAttribute != null)
         {
            Enum.TryParse(scopeAttribute.Value, true, out scope);
         }
         if (scope == Config.Scope.Database)
         {
            // wird nicht aus xml gelesen
            return null;
         }
         return new(element, scope);
      }

      /// <summary>
      /// Reads Module, which defaults to "default", and Key from attributes, then looks only at the
      /// first child node. If that node is not an element, or a named type cannot be resolved,
      /// Value stays null.
      /// </summary>
      protected ConfigItem(XmlElement el, Config.Scope scope) : this()
      {
         Scope = scope;
         if (el.Attributes["Module"] != null)
         {
            Module = el.Attributes["Module"].Value;
         }
         else
         {
            Module = "default";
         }

         if (el.Attributes["Key"] != null)
         {
            Key = el.Attributes["Key"].Value;
         }
         if (el.HasChildNodes)
         {
            // item element has child node to read. This could be a value or a collection element
            XmlElement child = el.FirstChild as XmlElement;
            if (child != null)
            {
               // Both collection forms are filled with the items' inner text as strings, once the
               // Type attribute resolves to a type.
               if (child.Name == "Collection" || child.Name == "ObservableCollection")
               {
                  // create a collection
                  if (child.Attributes["Type"] == null)
                  {
                     return;
                  }
                  Type collectionType = Type.GetType(child.Attributes["Type"].Value);
                  if (collectionType == null)
                  {
                     return;
                  }

                  if (child.Name == "Collection")
                  {
                     Value = new Collection<string>();
                  }
                  else
                  {
                     Value = new ObservableCollection<string>();
                  }
                  if (child.HasChildNodes)
                  {
                     child = child.FirstChild as XmlElement;
                     // Walks the element children in order, and any non-element sibling, such as a
                     // comment, ends the loop. ObservableCollection derives from Collection, so
                     // the cast serves both forms.
                     while (child != null)
                     {
                        (Value as Collection<string>).Add(child.InnerText);
                        child = child.NextSibling as XmlElement;
                     }
                  }
               }
               else
               {
                  // read a simple value
                  Type t = Type.GetType(child.Name);
                  if (t == null)
                  {
                     return;
                  }
                  // The element name is the type's full name, so <System.Int32>42</System.Int32>
                  // resolves to Int32 and yields 42, while <System.String> keeps its text.
                  Value = GetFromString(t, child.InnerText);
               }
            }
         }
      }

      #endregion Constructors

      #region CreateElement

      private void SaveValueToXml(XmlElement node)
      {
         // Nothing is written when Value is null or when the node has no owner document to create
         // elements with.
         if (Value == null || node is null || node.OwnerDocument is null)
            return;

         // Strings are handled here, before the IEnumerable branch, because string is also
         // enumerable.
         if (Value is ValueType or string)
         {
            XmlElement xmlValue = node.OwnerDocument.CreateElement(Value.GetType().FullName);
            xmlValue.InnerText = Value.ToString();
            node.AppendChild(xmlValue);
         }
         else if (Value is IEnumerable e)
         {
            string elementName = "Collection";
            // The choice depends on the runtime type name, so any ObservableCollection<T> is
            // tagged ObservableCollection and every other enumerable is tagged Collection.
            if (Value.GetType().Name.StartsWith("ObservableCollection", StringComparison.Ordinal))
            {
               elementName = "ObservableCollection";
            }

            XmlElement xmlValue = node.OwnerDocument.CreateElement(elementName);
            XmlAttribute typeAttribute = node.OwnerDocument.CreateAttribute("Type");
            IEnumerator enumerator = e.GetEnumerator();

            // The Type attribute comes from the first element's type. An empty collection, or one
            // whose first element is null, writes no value element, so it reads back with a null
            // Value.
            if (enumerator.MoveNext() && enumerator.Current is not null)
               typeAttribute.Value = enumerator.Current.GetType().FullName;
            else
               return;

            xmlValue.Attributes.Append(typeAttribute);
            // Each item becomes an element named after its own type, holding its ToString() text.
            foreach (object val in e)
            {
               XmlElement item = node.OwnerDocument.CreateElement(val.GetType().FullName);
               item.InnerText = val.ToString();
               xmlValue.AppendChild(item);
            }
            node.AppendChild(xmlValue);
         }
         else
         {
            // nutzerdefinierte Werte speichern
            if (Value.GetType().IsAssignableFrom(typeof(IEnumerable<string>)))
            {
               XmlElement xmlValue = node.OwnerDocument.CreateElement(Value.GetType().ToString());
               xmlValue.InnerText = Value.ToString();
               node.AppendChild(xmlValue);
            }
         }
      }

      /// <summary>
      /// Appends a ConfigItem element with Module, Key and Scope attributes plus the value child.
      /// If parent has no OwnerDocument, as with an XmlDocument itself, nothing is written.
      /// </summary>
      public void SaveToXmlDocument(XmlNode parent)
      {
         XmlDocument doc = parent.OwnerDocument;
         if (doc != null)
         {
            XmlElement configItemNode = doc.CreateElement("ConfigItem");

            XmlAttribute attribute = doc.CreateAttribute("Module");
            attribute.Value = Module;
            configItemNode.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Key");
            attribute.Value = Key;
            configItemNode.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Scope");
            attribute.Value = Scope.ToString();
            configItemNode.Attributes.Append(attribute);

            SaveValueToXml(configItemNode);
            parent.AppendChild(configItemNode);
         }
      }

      #endregion CreateElement

      #region Database

      /// <summary>
      /// Updates Wert in the row whose Eintrag equals Key and whose Gruppe equals Module, or
      /// appends a new row. A null Value leaves the list untouched, and values are stored as
      /// ToString() text.
      /// </summary>
      public void SaveToDatabase(ref IList<Userdaten> data)
      {
         Userdaten ud = GetFromDatabase(data);
         if (Value != null)
         {
            if (ud != null)
            {
               ud.Wert = Value.ToString();
            }
            else
            {
               ud = new Userdaten
                    {
                       Eintrag = Key,
                       Gruppe = Module,
                       Wert = Value.ToString()
                    };
               data.Add(ud);
            }
         }
      }

      private Userdaten GetFromDatabase(IEnumerable<Userdaten> data)
      {
         // If several rows share the same Eintrag and Gruppe, the first match wins.
         return data.FirstOrDefault(u => u.Eintrag == Key && u.Gruppe == Module);
      }

      #endregion Database
   }
}
