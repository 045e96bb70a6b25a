/*
 * Static generic helpers that write an object of type T and read it back, using XmlSerializer,
 * BinaryFormatter or SoapFormatter. The overloads that take a file name open and dispose their own
 * stream. The XmlWriter and XmlReader overloads leave the caller's stream open and positioned. A
 * file must be read with the same format and the same T it was written with, because each reader
 * casts its result to T.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;


namespace SimpleCoverSheet.Utils
{
	public static class SerializeUtility
	{
		[DebuggerHidden]
		public static void SerializeXML<T>(String sFileName, T obj)
		{
			// Passing false for append truncates any existing file before it is written.
			using (TextWriter tWriter = new StreamWriter(sFileName, false))
			{
				XmlSerializer xSerializer = new XmlSerializer(typeof(T));
				xSerializer.Serialize(tWriter, obj);
			}
		}

		/// <summary>
		/// The caller owns the writer: it is neither flushed nor closed here.
		/// </summary>
		public static void SerializeXML<T>(XmlWriter writer, T obj)
		{
			XmlSerializer xSerializer = new XmlSerializer(typeof(T));
			xSerializer.Serialize(writer, obj);
		}

		[DebuggerHidden]
		public static T DeserializeXML<T>(String sFileName)
		{
			T obj = default(T);
			// FileMode.Open throws if the file is missing. A failed read lets the exception
			// propagate rather than returning the default value.
			using (FileStream sr = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
			{
				XmlSerializer xSerializer = new XmlSerializer(typeof(T));
				obj = (T)xSerializer.Deserialize(sr);
			}
			return obj;
		}

		public static T DeserializeXML<T>(XmlReader reader)
		{
			XmlSerializer xSerializer = new XmlSerializer(typeof(T));
			return (T)xSerializer.Deserialize(reader);
		}

		public static void SerializeBinary<T>(String sFileName, T obj)
		{
			// FileMode.Create overwrites an existing file. A failed Serialize can leave a partly
			// written file behind.
			using (FileStream fs = new FileStream(sFileName, FileMode.Create))
			{
				BinaryFormatter binary = new BinaryFormatter();
				binary.Serialize(fs, obj);
			}
		}

		public static T DeserializeBinary<T>(String sFileName)
		{
			T obj;
			using (FileStream fs = new FileStream(sFileName, FileMode.Open))
			{
				BinaryFormatter binary = new BinaryFormatter();
				obj = (T)binary.Deserialize(fs);
			}
			return obj;
		}

		public static void SerializeSOAP<T>(String sFileName, T obj)
		{
			using (FileStream fs = new FileStream(sFileName, FileMode.Create))
			{
				SoapFormatter soap = new SoapFormatter();
				soap.Serialize(fs, obj);
			}
		}

		public static T DeserializeSOAP<T>(String sFileName)
		{
			T obj;
			using (FileStream fs = new FileStream(sFileName, FileMode.Open))
			{
				SoapFormatter soap = new SoapFormatter();
				obj = (T)soap.Deserialize(fs);
			}
			return obj;
		}

	}
}
