/*
 * Holds a resource key for a display name. DisplayName looks the key up in ControlsLocalizer's
 * resource manager and returns the raw key when no text is found or the text is empty.
 */
using System;
using System.ComponentModel;
using SimpleCoversheet.Controls.Localization;


namespace SimpleCoversheet.Controls
{
    /// <summary>
    /// Defines property name which will be displayed in CDesigntimeManager
    /// </summary>
    public class CDisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Stores the key as given, not localized text.
        /// </summary>
        private string m_sDisplayName;

        public string DisplayName
        {
            get
            {
                string displayName = ControlsLocalizer.ResourceManager.GetString(m_sDisplayName);
                if (string.IsNullOrEmpty(displayName))
                    return m_sDisplayName;
                return displayName;
            }

            set
            {
                m_sDisplayName = value;
            }
        }

        public CDisplayNameAttribute(string displayName)
        {
            m_sDisplayName = displayName;
        }
    }
}
