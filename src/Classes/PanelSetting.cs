/*
 * Holds four setting lists for a report panel and converts the whole object to and from an XML
 * string with XmlSerializer; Deserialize reads the same form of string that Serialize produces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Rendazo.DalraNex.Services.Classes
{
	[Serializable]
	public class PanelSetting
	{
		public List<int> BerichtIntSettings { get; }
		public List<int> BerichtIntSettings2 { get; }
		public List<string> BerichtStringSettings { get; }
		public List<DateTime> BerichtDateTimeSettings { get; }

		/// <summary>
		/// The lists are created here because the properties have no setter, and XmlSerializer
		/// fills such collection properties by adding items to the instance already present.
		/// </summary>
		public PanelSetting()
		{
			BerichtIntSettings = new List<int>();
			BerichtIntSettings2 = new List<int>();
			BerichtStringSettings = new List<string>();
			BerichtDateTimeSettings = new List<DateTime>();
		}


		public static PanelSetting Deserialize(string zuordnung)
		{
			var serializer = new XmlSerializer(typeof(PanelSetting));

			// Reading from a StringReader hands the text to the serializer as characters, with no
			// byte decoding step.
			using (var stream = new StringReader(zuordnung)) //Serialisierung kann Umlaute enthalten, daher nur auslesen.
			{
				return (PanelSetting)serializer.Deserialize(stream);
			}
		}

		//Methode um die ZuordnungsObjekte zu Serialisieren
		public string Serialize()
		{
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PanelSetting));
			StringBuilder stringBuilder = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(stringBuilder))
			{
				serializer.Serialize(writer, this);
			}

			return stringBuilder.ToString();
		}
	}
}
