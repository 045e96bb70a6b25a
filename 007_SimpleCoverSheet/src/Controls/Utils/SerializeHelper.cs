using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Neodynamic.WinControls.BarcodeProfessional;

using SimpleCoverSheetShared.Log;

using SimpleCoversheet.Controls.Localization;
using SimpleCoversheet.Controls.TypeConverters;

namespace SimpleCoversheet.Controls.Utils
{
	/// <summary>
	/// Helper class for serialization routines
	/// </summary>
	public static class SerializeHelper
	{
		private const string TypeNameColor = "Color";
		private const string TypeNameFont = "Font";
		private const string TypeNameSize = "Size";
		private const string TypeNameSizeF = "SizeF";
		private const string TypeNamePaperSize = "PaperSize";
		private const string TypeNameCPointF = "CPointF";
		private const string TypeNamePointF = "PointF";
		private const string FontBold = "Bold";
		private const string FontItalic = "Italic";
		private const string FontStrikeout = "Strikeout";
		private const string FontUnderline = "Underline";

		/// <summary>
		/// The cultureInfo to be used for converting values to/from strings
		/// </summary>
		private readonly static CultureInfo DefaultCultureInfo = CultureInfo.InvariantCulture;

		#region Serialize methods

		/// <summary>
		/// Serializes the object's browsable properties
		/// </summary>
		/// <param name="writer">The current XmlWriter</param>
		/// <param name="obj">The object to serialize</param>
		public static void SerializeProperties(XmlWriter writer, object obj)
		{
			// An entry is written when the property is browsable and not marked XmlIgnore, or when
			// it is marked CIncludeIntoSerialization, which overrides both.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj);

			XmlIgnoreAttribute xmlIgnoreAttribute = new XmlIgnoreAttribute();
			BrowsableAttribute browsableAttribute = new BrowsableAttribute(true);
			CIncludeIntoSerializationAttribute includeIntoSerializationAttribute = new CIncludeIntoSerializationAttribute();

			foreach (PropertyDescriptor pd in properties)
			{
				if ((!pd.Attributes.Contains(xmlIgnoreAttribute) && pd.Attributes.Contains(browsableAttribute)) ||
					pd.Attributes.Contains(includeIntoSerializationAttribute))
				{
					string name = pd.Name;
					object value = pd.GetValue(obj);

					// A null value still produces an empty element, so each included property
					// always appears in the output.
					Serialize(writer, name, value);
				}
			}
		}

		/// <summary>
		/// Serializes the object's browsable properties
		/// </summary>
		/// <param name="writer">The current XmlWriter</param>
		/// <param name="obj">The object to serialize</param>
		/// <param name="excludeProperties"> Names of the properties to exclude from serialization </param>
		public static void SerializeProperties(XmlWriter writer, object obj, string[] excludeProperties)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj);

			XmlIgnoreAttribute xmlIgnoreAttribute = new XmlIgnoreAttribute();
			BrowsableAttribute browsableAttribute = new BrowsableAttribute(true);
			CIncludeIntoSerializationAttribute includeIntoSerializationAttribute = new CIncludeIntoSerializationAttribute();
            // Names are compared case-sensitively against the property names.
            List<string> excludedPropertiesList = new List<string>();
            
			if (excludeProperties != null)
			excludedPropertiesList.AddRange(excludeProperties);

			foreach (PropertyDescriptor pd in properties)
			{
				if ((!pd.Attributes.Contains(xmlIgnoreAttribute) && pd.Attributes.Contains(browsableAttribute)) ||
					pd.Attributes.Contains(includeIntoSerializationAttribute))
				{
					// A failing property shows a message box and the loop goes on, so the output
					// can lack that element while the rest are still written.
					try
					{
						string name = pd.Name;
						if (!excludedPropertiesList.Contains(name))
						{
							object value = pd.GetValue(obj);
							Serialize(writer, name, value);
						}
					}
					catch (Exception)
					{
						MessageBox.Show("Error serializing properties.");
					}
				}
			}
		}
		#endregion

		#region Deserialize methods

		/// <summary>
		/// Deserializes the object's properties
		/// </summary>
		/// <param name="reader">The current XmlReader</param>
		/// <param name="obj">The object to deserialize</param>
		/// <param name="strongOrderPorperties">The properties to be applied first, in this order</param>
		public static void DeserializeProperties(XmlReader reader, object obj, params string[] strongOrderPorperties)
		{
			// An empty end element name never matches a local name, so reading stops at the first
			// end element.
			DeserializeProperties(reader, obj, string.Empty, strongOrderPorperties);
		}

		/// <summary>
		/// Deserializes the object's properties
		/// </summary>
		/// <param name="reader">The current XmlReader</param>
		/// <param name="obj">The object to deserialize</param>
		/// <param name="endElement">The end element for the object</param>
		public static void DeserializeProperties(XmlReader reader, object obj, string endElement, string[] strongOrderProperties)
		{
			// Elements are matched to public properties by exact name; elements without a writable
			// property are skipped.
			Type type = obj.GetType();

			Hashtable storedProperties = new Hashtable();
			PropertyInfo propertyInfo = null;

			// Move the reader to the first element
			reader.ReadStartElement();

			// Read all the properties until we receive an end element
			while (reader.MoveToContent() != XmlNodeType.EndElement && reader.LocalName != endElement)
			{
				// Get the property informatoin from the element name
				string propertyName = reader.LocalName;
				propertyInfo = type.GetProperty(propertyName);

				// Ensure we have a property before we continue
				if (propertyInfo != null && propertyInfo.CanWrite)
				{
					object value = Deserialize(reader, propertyInfo.PropertyType);

					// We need to add the informaiton to the hash table since we may have the wrong order for deserialization
					storedProperties.Add(propertyInfo, value);
				}
				else
				{
					// skip this elements
					reader.Skip();
				}
			}

			// Listed properties are set first and in list order, since other properties can depend
			// on them; names that were not read are ignored.
			if (strongOrderProperties != null)
			{
				for (int ip = 0; ip < strongOrderProperties.Length; ip++)
				{
					// Get the property informatoin from the element name
					propertyInfo = type.GetProperty(strongOrderProperties[ip]);

					// Ensure we have a property before we continue
					if (propertyInfo != null
						&& propertyInfo.CanWrite && storedProperties.Contains(propertyInfo))
					{
						propertyInfo.SetValue(obj, storedProperties[propertyInfo], null);
						storedProperties.Remove(propertyInfo);
					}
				}
			}

			// Apply the stored properties
			foreach (DictionaryEntry d in storedProperties)
			{
				propertyInfo = (PropertyInfo)d.Key;

				try
				{
					propertyInfo.SetValue(obj, d.Value, null);
				}
				catch 
				{ }
			}
		}

		/// <summary>
		/// Deserializes a <see cref="BarcodeProfessional"/>
		/// </summary>
		/// <param name="reader">The current XmlReader</param>
		/// <param name="barcode">The barcode object</param>
		public static void DeserializeBarcodeProfessional(XmlReader reader, BarcodeProfessional barcode)
		{
			// Expects a BarcodeProfessional element whose children hold invariant-culture text for
			// each property, plus an optional Font-Name group.
			Type type = typeof(BarcodeProfessional);
			string endElement = "BarcodeProfessional";

			// Move the reader to the first element
			reader.ReadStartElement(endElement);

			// Read all the properties until we receive an end element
			while (reader.Name != endElement && reader.NodeType != XmlNodeType.EndElement)
			{
				string propertyName = reader.LocalName;

				// The font is stored as three sibling elements (name, size, style) starting at
				// Font-Name, so they are read together instead of as one property.
				if (propertyName == "Font-Name")
				{
					((Control)barcode).Font = DeserializeBarcodeProfessionalFont(reader);
				}
				else
				{
					string value;

					// An empty element yields an empty string, which is then given to the type
					// converter for non-string properties.
					if (reader.IsEmptyElement)
					{
						value = string.Empty;
						reader.Read();
					}
					else
					{
						value = reader.ReadElementString(propertyName);
					}

					PropertyInfo propertyInfo = type.GetProperty(propertyName);

					// Ensure we have a property before we continue
					if (propertyInfo != null && propertyInfo.CanWrite)
					{
						object objectValue;

						if (propertyInfo.PropertyType != typeof(string))
						{
							// Conversion uses the invariant culture, so stored numbers are
							// independent of the user's locale.
							objectValue = 
								TypeDescriptor.GetConverter(propertyInfo.PropertyType)
									.ConvertFromInvariantString(value);
						}
						else
						{
							objectValue = value;
						}

						// Try to set the property
						propertyInfo.SetValue(barcode, objectValue, null);
					}
				}
			}

			// Move past the end element
			reader.ReadEndElement();
		}
		#endregion

		#region Stream methods

		/// <summary>
		/// Serializes an Element
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value to be serialized</param>
		/// <returns>An element string</returns>
		public static void Serialize(XmlWriter writer, string name, object value)
		{
			if (value != null)
			{
				Type type = value.GetType();

				// Exact type checks come first; Image is tested with "is" so that subclasses such
				// as Bitmap match.
				if (type == typeof(System.Drawing.Color))
				{
					SerializeColor(writer, name, (System.Drawing.Color)value);
				}
				else if (value is System.Drawing.Image)
				{
					SerializeImage(writer, name, (System.Drawing.Image)value);
				}
				else if (type == typeof(System.Drawing.Font))
				{
					SerializeFont(writer, name, (System.Drawing.Font)value);
				}
				else if (type == typeof(System.Drawing.Size))
				{
					SerializeSize(writer, name, (System.Drawing.Size)value);
				}
				else if (type == typeof(System.Drawing.SizeF))
				{
					SerializeSizeF(writer, name, (System.Drawing.SizeF)value);
				}
				else if (type == typeof(System.Drawing.Printing.PaperSize))
				{
					SerializePaperSize(writer, name, (System.Drawing.Printing.PaperSize)value);
				}
				else if (type == typeof(CPaperSize))
				{
					SerializeCPaperSize(writer, name, (CPaperSize)value);
				}
				else if (type == typeof(System.Drawing.PointF))
				{
					SerializePointF(writer, name, (System.Drawing.PointF)value);
				}
				else if (type == typeof(CBindingSource))
				{
					// Only the binding source's name is stored; Deserialize rebuilds a new
					// CBindingSource holding just that name.
					writer.WriteElementString(name, ((CBindingSource)value).Name);
				}
				else if (value is IXmlSerializable)
				{
					writer.WriteStartElement(name);
					((IXmlSerializable)value).WriteXml(writer);
					writer.WriteEndElement();
				}
				else
				{
					// Simply serialize the ToString value
					writer.WriteElementString(name, value.ToString());
				}
			}
			else
			{
				writer.WriteElementString(name, string.Empty);
			}
		}

		/// <summary>
		/// Deserializes an element to a type
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <param name="type">The type to convert to</param>
		/// <returns>The object instance that was deserialized</returns>
		public static object Deserialize(XmlReader reader, Type type)
		{
			object value = null;

			// An empty element becomes null, which for value-type properties makes the later
			// SetValue fail and be ignored by DeserializeProperties.
			if (!reader.IsEmptyElement)
			{
				if (type == typeof(System.Drawing.Color))
				{
					value = DeserializeColor(reader);
				}
				else if (type == typeof(System.Drawing.Font))
				{
					value = DeserializeFont(reader);
				}
				else if (type == typeof(System.Drawing.Size))
				{
					value = DeserializeSize(reader);
				}
				else if (type == typeof(System.Drawing.SizeF))
				{
					value = DeserializeSizeF(reader);
				}
				else if (type == typeof(System.Drawing.Printing.PaperSize))
				{
					value = DeserializePaperSize(reader);
				}
				else if (type == typeof(CPaperSize))
				{
					value = DeserializeCPaperSize(reader);
				}
				else if (type == typeof(System.Drawing.PointF))
				{
					value = DeserializePointF(reader);
				}
				else if (type == typeof(CBindingSource))
				{
					value = new CBindingSource() { Name = reader.ReadElementString() };
				}
				else if (type == typeof(System.Drawing.Image))
				{
					value = DeserializeImage(reader);
				}
				else if (type == typeof(Type))
				{
					string typeName = reader.ReadElementContentAsString();
					// The first loaded type with this name wins when several assemblies define it;
					// null is returned when none is found.
					Type[] types = CTypeLocator.GetInstance().GetTypesWithNameFromLoadedAssemblies(typeName);

					if (types != null && types.Length > 0)
					{
						value = types[0];
					}
				}
				else if (type.GetInterface(typeof(IXmlSerializable).ToString()) != null)
				{
					// IXmlSerializable types need a public parameterless constructor.
					value = Activator.CreateInstance(type);
					((IXmlSerializable)value).ReadXml(reader);
				}
				else
				{
					value = reader.ReadElementString();
					// Enums are parsed by name, matching the ToString output written by Serialize.
					if (type.IsEnum)
						value = Enum.Parse(type, value.ToString());
					else
						value = Convert.ChangeType(value, type);
				}
			}
			else
			{
				reader.Read();
			}

			return value;
		}

		/// <summary>
		/// Serializes a string array
		/// </summary>
		/// <param name="writer">The current XmlWriter</param>
		/// <param name="array">The array to serialize</param>
		/// <param name="name">The name of the array</param>
		public static void SerializeStringArray(XmlWriter writer, string[] array, string name)
		{
			writer.WriteStartElement(name);
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					// Items are named item1, item2 and so on; DeserializeStringArray ignores the
					// names and keeps only document order.
					writer.WriteElementString("item" + (i + 1).ToString(), array[i]);
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a string array
		/// </summary>
		/// <param name="reader">The current Xml Reader</param>
		/// <returns>The deserialized array</returns>
		public static string[] DeserializeStringArray(XmlReader reader)
		{
			List<string> array = new List<string>();

			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();

				// Every child must be a text-only element, since ReadElementString throws on
				// anything else.
				while (reader.NodeType != XmlNodeType.EndElement)
				{
					array.Add(reader.ReadElementString());
				}

				reader.ReadEndElement();
			}
			else
			{
				reader.Skip();
			}

			return array.ToArray();
		}

		#endregion

		#region Specific Serialization Methods

		/// <summary>
		/// Serializes an Image
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="image">The image</param>
		private static void SerializeImage(XmlWriter writer, string name, Image image)
		{
			writer.WriteStartElement(name);

			// Images are stored as Base64 of the bytes produced by the image type converter.
			TypeConverter typeConverter = TypeDescriptor.GetConverter(image);
			if (!typeConverter.CanConvertTo(typeof(byte[])))
				throw new NotSupportedException("Could not perform serialization.");
			byte[] buffer = (byte[])typeConverter.ConvertTo(image, typeof(byte[]));
			writer.WriteBase64(buffer, 0, buffer.Length);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes an image
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>An Image</returns>
		private static Image DeserializeImage(XmlReader reader)
		{
			byte[] bytes = Convert.FromBase64String(reader.ReadElementContentAsString());

			TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(Image));
			if (!typeConverter.CanConvertFrom(typeof(byte[])))
				throw new NotSupportedException("Could not perform serialization.");

			return (Image)typeConverter.ConvertFrom(bytes);
		}

		/// <summary>
		/// Serializes a color
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="color">The color to be serialized</param>
		private static void SerializeColor(XmlWriter writer, string name, Color color)
		{
			writer.WriteStartElement(name);

			// Channel order A, R, G, B must match DeserializeColor, which reads by position, not
			// by name.
			WriteByte(writer, "A", color.A);
			WriteByte(writer, "R", color.R);
			WriteByte(writer, "G", color.G);
			WriteByte(writer, "B", color.B);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a color
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A color</returns>
		private static Color DeserializeColor(XmlReader reader)
		{
			reader.ReadStartElement();

			byte a = ReadByte(reader);
			byte r = ReadByte(reader);
			byte g = ReadByte(reader);
			byte b = ReadByte(reader);

			reader.ReadEndElement();

			return Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Serializes a font
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="font">The font to be serialized</param>
		private static void SerializeFont(XmlWriter writer, string name, Font font)
		{
			writer.WriteStartElement(name);

			// Field order must match DeserializeFont, which reads the values by position.
			WriteString(writer, "FontFamilyName", font.FontFamily.Name);
			WriteSingle(writer, "Size", font.Size);
			WriteBoolean(writer, "Bold", font.Bold);
			WriteBoolean(writer, "Italic", font.Italic);
			WriteBoolean(writer, "Strikeout", font.Strikeout);
			WriteBoolean(writer, "Underline", font.Underline);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a font
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A font</returns>
		private static Font DeserializeFont(XmlReader reader)
		{
			reader.ReadStartElement();

			// Positional reads: a missing or reordered child element throws instead of being
			// skipped.
			string fontName = ReadString(reader);
			float size = ReadSingle(reader);
			bool bold = ReadBoolean(reader);
			bool italic = ReadBoolean(reader);
			bool strikeout = ReadBoolean(reader);
			bool underline = ReadBoolean(reader);

			reader.ReadEndElement();

			FontStyle fontStyle = FontStyle.Regular;
			if (bold)
			{
				fontStyle |= FontStyle.Bold;
			}
			if (italic)
			{
				fontStyle |= FontStyle.Italic;
			}
			if (strikeout)
			{
				fontStyle |= FontStyle.Strikeout;
			}
			if (underline)
			{
				fontStyle |= FontStyle.Underline;
			}

			// A family name that is not installed is handled by the Font constructor, not checked
			// here.
			return new Font(fontName, (float)size, fontStyle);
		}

		/// <summary>
		/// Serializes a size
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="size">The size to be serialized</param>
		private static void SerializeSize(XmlWriter writer, string name, Size size)
		{
			// Size is written through the SizeF form, so both share the same Width and Height
			// layout.
			SerializeSizeF(writer, name, size);
		}

		/// <summary>
		/// Serializes a sizef
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="size">The size to be serialized</param>
		private static void SerializeSizeF(XmlWriter writer, string name, SizeF size)
		{
			writer.WriteStartElement(name);

			WriteSingle(writer, "Width", size.Width);
			WriteSingle(writer, "Height", size.Height);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a size.
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A size</returns>
		private static Size DeserializeSize(XmlReader reader)
		{
			// ToSize truncates toward zero, so a stored 10.7 by 20.2 becomes 10 by 20.
			return DeserializeSizeF(reader).ToSize();
		}

		/// <summary>
		/// Deserializes a sizef
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A size</returns>
		private static SizeF DeserializeSizeF(XmlReader reader)
		{
			reader.ReadStartElement();
			float width = ReadSingle(reader);
			float height = ReadSingle(reader);
			reader.ReadEndElement();

			return new SizeF(width, height);
		}

		/// <summary>
		/// Serializes a paper size
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="paperSize">The paper size to be serialized</param>
		private static void SerializePaperSize(XmlWriter writer, string name, System.Drawing.Printing.PaperSize paperSize)
		{
			writer.WriteStartElement(name);

			WriteString(writer, "PaperName", paperSize.PaperName);
			WriteInt32(writer, "Width", paperSize.Width);
			WriteInt32(writer, "Height", paperSize.Height);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a paper size
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A <see cref="System.Drawing.Printing.PaperSize"/></returns>
		private static System.Drawing.Printing.PaperSize DeserializePaperSize(XmlReader reader)
		{
			reader.ReadStartElement();

			string name = ReadString(reader);
			int width = ReadInt32(reader);
			int height = ReadInt32(reader);

			reader.ReadEndElement();

			return new System.Drawing.Printing.PaperSize(name, width, height);
		}

		/// <summary>
		/// Serializes a paper size
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="paperSize">The paper size to be serialized</param>
		private static void SerializeCPaperSize(XmlWriter writer, string name, CPaperSize paperSize)
		{
			writer.WriteStartElement(name);

			// The short name is written, and the constructor receives it back on reading.
			WriteString(writer, "PaperName", paperSize.ShortPaperName);
			WriteInt32(writer, "Width", paperSize.Width);
			WriteInt32(writer, "Height", paperSize.Height);
			// Units are stored by enum name, for example "Millimeter", and parsed back by that
			// name.
			WriteEnum(writer, "MeasureUnits", paperSize.MeasureUnits);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a paper size
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A <see cref="CPaperSize"/></returns>
		private static CPaperSize DeserializeCPaperSize(XmlReader reader)
		{
			reader.ReadStartElement();

			string name = ReadString(reader);
			int width = ReadInt32(reader);
			int height = ReadInt32(reader);
			// Enum.Parse throws on an unknown unit name, which aborts reading the whole paper
			// size.
			GraphicsUnit measureUnits = (GraphicsUnit)ReadEnum(reader, typeof(GraphicsUnit));

			reader.ReadEndElement();

			return new CPaperSize(name, width, height, measureUnits);
		}

		/// <summary>
		/// Serializes a pointF
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name</param>
		/// <param name="pointF">The pointF to be serialized</param>
		private static void SerializePointF(XmlWriter writer, string name, PointF pointF)
		{
			writer.WriteStartElement(name);

			WriteSingle(writer, "X", pointF.X);
			WriteSingle(writer, "Y", pointF.Y);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes a pointF
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A pointF</returns>
		private static PointF DeserializePointF(XmlReader reader)
		{
			reader.ReadStartElement();
			float x = ReadSingle(reader);
			float y = ReadSingle(reader);
			reader.ReadEndElement();

			return new PointF(x, y);
		}

		/// <summary>
		/// Deserializes a font for a BarcodeProfessional control
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A font</returns>
		private static Font DeserializeBarcodeProfessionalFont(XmlReader reader)
		{
			// No start element is read first: the reader is already on Font-Name, followed by the
			// size and the style elements.
			string fontName = ReadString(reader);
			float size = ReadSingle(reader);
			string style = ReadString(reader);

			FontStyle fontStyle = FontStyle.Regular;
			// The style is matched by substring, so "Bold, Italic" sets both flags.
			if (style.Contains("Bold"))
			{
				fontStyle |= FontStyle.Bold;
			}
			if (style.Contains("Italic"))
			{
				fontStyle |= FontStyle.Italic;
			}
			if (style.Contains("Strikeout"))
			{
				fontStyle |= FontStyle.Strikeout;
			}
			if (style.Contains("Underline"))
			{
				fontStyle |= FontStyle.Underline;
			}

			return new Font(fontName, size, fontStyle);
		}
		#endregion

		#region Write / Read methods

		/// <summary>
		/// Write out a boolean
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteBoolean(XmlWriter writer, string name, bool value)
		{
			// Boolean.ToString writes "True" or "False", which bool.Parse accepts back.
			writer.WriteElementString(name, value.ToString());
		}

		/// <summary>
		/// Write out a byte value
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteByte(XmlWriter writer, string name, byte value)
		{
			writer.WriteElementString(name, value.ToString());
		}

		/// <summary>
		/// Write out a Int32 value
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteInt32(XmlWriter writer, string name, Int32 value)
		{
			writer.WriteElementString(name, value.ToString());
		}

		/// <summary>
		/// Write out a single value
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteSingle(XmlWriter writer, string name, Single value)
		{
			// Singles use the invariant culture, so 1.5 is always written "1.5" and never "1,5".
			writer.WriteElementString(name, value.ToString(DefaultCultureInfo));
		}

		/// <summary>
		/// Write out a string value
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteString(XmlWriter writer, string name, string value)
		{
			writer.WriteElementString(name, value);
		}

		/// <summary>
		/// Write out an enum value
		/// </summary>
		/// <param name="writer">The current writer</param>
		/// <param name="name">The name of the element</param>
		/// <param name="value">The value for the element</param>
		private static void WriteEnum(XmlWriter writer, string name, Enum value)
		{
			// A value that has no single enum name gives null, so the written element is empty.
			string strValue = Enum.GetName(value.GetType(), value);

			writer.WriteElementString(name, strValue);
		}

		/// <summary>
		/// Reads a boolean value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A boolean</returns>
		private static bool ReadBoolean(XmlReader reader)
		{
			return bool.Parse(reader.ReadElementString());
		}

		/// <summary>
		/// Reads a byte value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A byte</returns>
		private static byte ReadByte(XmlReader reader)
		{
			// Bytes and Int32 values are written with the current culture; the digits stay
			// readable, but a value outside the byte range throws on parse.
			return byte.Parse(reader.ReadElementString());
		}

		/// <summary>
		/// Reads an Int32 value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A Int32</returns>
		private static Int32 ReadInt32(XmlReader reader)
		{
			return Int32.Parse(reader.ReadElementString());
		}

		/// <summary>
		/// Reads a single value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A single</returns>
		private static Single ReadSingle(XmlReader reader)
		{
			return Single.Parse(reader.ReadElementString(), DefaultCultureInfo);
		}

		/// <summary>
		/// Reads a string value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <returns>A string</returns>
		private static string ReadString(XmlReader reader)
		{
			return reader.ReadElementString();
		}

		/// <summary>
		/// Reads an enum value
		/// </summary>
		/// <param name="reader">The current reader</param>
		/// <param name="enumType">The type of the enum</param>
		/// <returns>The enum value</returns>
		private static object ReadEnum(XmlReader reader, Type enumType)
		{
			string strValue = reader.ReadElementString();

			return Enum.Parse(enumType, strValue);
		}
		#endregion
	}
}
