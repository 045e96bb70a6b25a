/*
 * Modal Yes/No/Cancel dialog that CQuestionBox fills and shows. Each button sets DialogResult,
 * which closes the dialog, and the caller reads the "don't ask" checkbox afterwards. Each
 * activation recentres the button panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace LanleTor
{
	/// <summary>
	/// Internal auxiliary form for <see cref="CQuestionBox"/> class.
	/// </summary>
	internal partial class frmQuestion : Form
	{
		//	
		//	Private
		//	
		private const int TEXT_OFFSET = 84;


		//	
		//	Constructors
		//	
		public frmQuestion()
		{
			InitializeComponent();

			picIcon.Image = System.Drawing.SystemIcons.Question.ToBitmap();
		}
		//	
		//	INTERFACE HANDLERS
		//	
		private void bntYes_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Yes;
		}
		//	
		private void btnNo_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.No;
		}
		//	
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		//	
		private void lblText_TextChanged(object sender, EventArgs e)
		{
		}
		//	
		private void frmQuestion_Activated(object sender, EventArgs e)
		{
			// Centres the panel horizontally. For example, a form width of 400 and a panel width
			// of 240 give Left = 200 − 120 = 80.
			pnlButtons.Left = Width/2 - pnlButtons.Width/2;
		}
	}
}
