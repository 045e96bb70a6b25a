using System.ComponentModel;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// Offers the columns of the control's binding source as the values of its DisplayMember.
	/// </summary>
	public class DisplayMemberTypeConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			CCustomizedUserControl control = context?.Instance as CCustomizedUserControl;
			CBindingSource source = control?.DataSource as CBindingSource;
			return new StandardValuesCollection(source?.DataSourceColumns ?? new string[0]);
		}
	}
}
