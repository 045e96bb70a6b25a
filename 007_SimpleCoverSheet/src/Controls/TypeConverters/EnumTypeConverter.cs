using System;
using System.Resources;
using SimpleCoversheet.Controls.Localization;
using SimpleCoverSheetShared.TypeConverters;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// EnumTypeConverter
	/// </summary>
	public class EnumTypeConverter : EnumTypeConverterBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EnumTypeConverter"/> class.
		/// </summary>
		/// <param name="type">The enum type.</param>
        public EnumTypeConverter(Type type)
            : base(type) {}

		/// <summary>
		/// Gets the prefix used to find resources for the enum.
		/// </summary>
		/// <value>The prefix.</value>
		protected override string Prefix
		{
			get
			{
				// Changing this text changes every resource key looked up for enums shown through
				// this converter.
				return "PG_Enum";
			}
		}

		/// <summary>
		/// Gets the resource manager.
		/// </summary>
		/// <value>The resource manager.</value>
		protected override ResourceManager ResourceManager
		{
			get
			{
				// This is the same resource set as the other property-grid converters, so enum
				// texts are translated alongside them.
				return ControlsLocalizer.ResourceManager;
			}
		}
	}
}
