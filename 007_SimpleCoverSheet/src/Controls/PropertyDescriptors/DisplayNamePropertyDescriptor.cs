using System;
using System.ComponentModel;
using System.Resources;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet.Controls.PropertyDescriptors
{
	/// <summary>
	/// DisplayNamePropertyDescriptor - wraps a property descriptor and localizes its display name, category and description.
	/// </summary>
	public class DisplayNamePropertyDescriptor : PropertyDescriptor
	{
		// Fields
		private PropertyDescriptor m_pd;

		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayNamePropertyDescriptor"/> class.
		/// </summary>
		/// <param name="pd">The wrapped property descriptor.</param>
		public DisplayNamePropertyDescriptor(PropertyDescriptor pd)
			: base(pd)
		{
			// Value access and any metadata that is not localized are forwarded to this wrapped
			// descriptor.
			m_pd = pd;
		}

		/// <summary>
		/// Gets the resource manager.
		/// </summary>
		/// <value>The resource manager.</value>
		protected virtual ResourceManager ResourceManager
		{
			get
			{
				return ControlsLocalizer.ResourceManager;
			}
		}

		/// <summary>
		/// Gets the localized display name.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				// The key is the prefix plus the property name, so property Width looks up
				// PG_DisplayNameWidth.
				return GetAttributeValue("PG_DisplayName" + m_pd.Name);
			}
		}

		/// <summary>
		/// Gets the localized category.
		/// </summary>
		public override string Category
		{
			get
			{
				// Keyed by the wrapped category rather than the property name, so all properties
				// in one category share one translation.
				return GetAttributeValue("PG_Category" + m_pd.Category);
			}
		}

		/// <summary>
		/// Gets the localized description.
		/// </summary>
		public override string Description
		{
			get
			{
				return GetAttributeValue("PG_Description" + m_pd.Name);
			}
		}

		/// <summary>
		/// Looks up a resource string, returning the key itself if none is found.
		/// </summary>
		/// <param name="key">The resource key.</param>
		/// <returns>The localized text or the key.</returns>
		private string GetAttributeValue(string key)
		{
			string value = ResourceManager.GetString(key);
			// A missing or empty resource shows the key itself, for example PG_DescriptionWidth.
			// This makes untranslated entries visible instead of blank.
			if (!string.IsNullOrEmpty(value))
				return value;
			return key;
		}

		/// <summary>
		/// Returns whether resetting an object changes its value.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return m_pd.CanResetValue(component);
		}

		/// <summary>
		/// Gets the type of the component this property is bound to.
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return m_pd.ComponentType;
			}
		}

		/// <summary>
		/// Gets the current value of the property on a component.
		/// </summary>
		public override object GetValue(object component)
		{
			return m_pd.GetValue(component);
		}

		/// <summary>
		/// Gets whether this property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return m_pd.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return m_pd.PropertyType;
			}
		}

		/// <summary>
		/// Resets the value for this property of the component to the default value.
		/// </summary>
		public override void ResetValue(object component)
		{
			m_pd.ResetValue(component);
		}

		/// <summary>
		/// Sets the value of the component to a different value.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			m_pd.SetValue(component, value);
		}

		/// <summary>
		/// Determines whether the value of this property needs to be persisted.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return m_pd.ShouldSerializeValue(component);
		}
	}
}
