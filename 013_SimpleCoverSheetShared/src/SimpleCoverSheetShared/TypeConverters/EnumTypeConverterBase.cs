/*
 * Enum converter that swaps member names for localized text taken from a ResourceManager, in both
 * directions. A subclass supplies Prefix and ResourceManager. The base constructor reads both,
 * before the derived constructor body runs, so they must not depend on state that the derived
 * constructor sets. Each member's resource key is Prefix, then the type name, then the member
 * name. For example, Prefix "E_", type Color and member Red give "E_ColorRed". Both dictionaries
 * are built once at construction using the current UI culture. Later culture changes and the
 * culture argument of the conversions have no effect on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace SimpleCoverSheetShared.TypeConverters
{
    /// <summary>
    /// http://www.codeproject.com/KB/recipes/enumdescriber.aspx
    /// </summary>
    public abstract class EnumTypeConverterBase : EnumConverter
    {
        private Type m_type;
        /// <summary>
        /// Maps a resource key to its translated text; ConvertTo uses it.
        /// </summary>
        private Dictionary<string, string> m_dicKeyValue;
        /// <summary>
        /// Maps translated text back to its key, so ConvertFrom can recover the member name.
        /// </summary>
        private Dictionary<string, string> m_dicValueKey;
        private int m_prefixLength;

        protected abstract string Prefix { get; }
        protected abstract ResourceManager ResourceManager { get; }


        public EnumTypeConverterBase(Type type)
            : base(type)
        {
            m_type = type;
            // Lets a key be cut back to the member name. For example, with "E_" and "Color", the
            // length is 7, and "E_ColorRed" yields "Red".
            m_prefixLength = this.Prefix.Length + m_type.Name.Length;

            CreateDictionaries();
        }


        private void CreateDictionaries()
        {
            FieldInfo[] fields = m_type.GetFields();
            m_dicKeyValue = new Dictionary<string, string>(fields.Length);
            m_dicValueKey = new Dictionary<string, string>(fields.Length);
            string keyName;
            string translatedValue;

            foreach (FieldInfo item in fields)
            {
                keyName = GetKeyByEnumValue(item.Name);
                // Members without a resource string are left out, so they later convert using
                // their plain names.
                translatedValue = this.ResourceManager.GetString(keyName);

                if (translatedValue != null)
                {
                    m_dicKeyValue.Add(keyName, translatedValue);
                    // Two members that translate to the same text make this Add throw
                    // ArgumentException, so the converter cannot be constructed.
                    m_dicValueKey.Add(translatedValue, keyName);
                }
            }
        }

        private string GetKeyByEnumValue(string name)
        {
            return this.Prefix + m_type.Name + name;
        }

        private string GetEnumValueByKey(string key)
        {
            // Format: Prefix_TypeName_EnumValue
            return key.Substring(m_prefixLength);
        }


        #region ConvertTo

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                if (value is Enum)
                {
                    string keyName = GetKeyByEnumValue(value.ToString());
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
                    string translatedValue;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.

                    // Unknown keys fall back to the enum's own ToString. A combined flags value
                    // such as "A, B" has no key, so it also falls back.
                    if (!m_dicKeyValue.TryGetValue(keyName, out translatedValue))
                    {
                        translatedValue = value.ToString();
                    }

                    return translatedValue;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion


        #region ConvertFrom

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is String)
            {
                string strValue = value.ToString();

                // Text that is not a translation is passed to Enum.Parse unchanged. That call
                // accepts a member name or a number and throws on anything else.
                if (m_dicValueKey.ContainsKey(strValue))
                {
                    strValue = GetEnumValueByKey(m_dicValueKey[strValue]);
                }

                return Enum.Parse(m_type, strValue);
            }

            return base.ConvertFrom(context, culture, value);
        }

        #endregion
    }
}
