using System.Windows.Forms;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// The panel that hosts the design page: it scrolls when the page is larger than the view.
	/// </summary>
	public class CScrollablePanel : Panel
	{
		public CScrollablePanel()
		{
			this.AutoScroll = true;
		}
	}
}
