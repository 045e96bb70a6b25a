using System.ComponentModel;
using System.Drawing.Design;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Editor of a control's DisplayMember: the member is picked from the drop-down list that
	/// <see cref="SimpleCoversheet.Controls.TypeConverters.DisplayMemberTypeConverter"/> offers.
	/// </summary>
	public class DisplayMemberUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}
}
