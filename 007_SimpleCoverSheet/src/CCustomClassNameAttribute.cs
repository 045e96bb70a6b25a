/*
 * Gives a class a display name through an attribute: the stored key is looked up in the localized
 * control resources, and the key itself is returned when no entry exists or the entry is empty.
 */
using System;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CCustomClassNameAttribute : Attribute
    {
        private string m_sClassName;
        public string ClassName
        {
            get
            {
                // The lookup runs on every read, so the current UI culture decides what is
                // returned.
                string value = ControlsLocalizer.ResourceManager.GetString(m_sClassName);
                if (string.IsNullOrEmpty(value))
                {
                    return m_sClassName;
                }
                return value;
            }

            set
            {
                m_sClassName = value;
            }
        }

        public CCustomClassNameAttribute(string className)
        {
            m_sClassName = className;
        }
    }
}
