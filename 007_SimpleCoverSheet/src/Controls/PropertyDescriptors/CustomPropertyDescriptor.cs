using System;
using System.ComponentModel;

namespace SimpleCoversheet.Controls.PropertyDescriptors
{
	/// <summary>
	/// CustomPropertyDescriptor - wraps a property descriptor with an additional set of attributes.
	/// </summary>
	public class CustomPropertyDescriptor : PropertyDescriptor
	{
		// Fields
		private PropertyDescriptor m_pd;
		private bool m_isReadOnly;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomPropertyDescriptor"/> class.
		/// </summary>
		/// <param name="pd">The wrapped property descriptor.</param>
		/// <param name="attrs">The attributes of the property.</param>
		public CustomPropertyDescriptor(PropertyDescriptor pd, Attribute[] attrs)
			: base(pd, attrs)
		{
			// Values, reset and serialization are forwarded to this wrapped descriptor. Only
			// attributes and read-only state come from this wrapper.
			m_pd = pd;
			// Read-only state is taken from the attribute set built by the base constructor from
			// pd and attrs. The wrapped descriptor's IsReadOnly is not consulted.
			ReadOnlyAttribute readOnly = Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
			// Without a ReadOnlyAttribute in that set, the property is editable.
			m_isReadOnly = readOnly != null && readOnly.IsReadOnly;
		}

		/// <summary>
		/// Gets the current value of the property on a component.
		/// </summary>
		public override object GetValue(object component)
		{
			return m_pd.GetValue(component);
		}

		/// <summary>
		/// Sets the value of the component to a different value.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			m_pd.SetValue(component, value);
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
		/// Gets whether this property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				// This value is fixed at construction, so later attribute changes do not affect
				// it.
				return m_isReadOnly;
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
		/// Determines whether the value of this property needs to be persisted.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return m_pd.ShouldSerializeValue(component);
		}
	}
}
