using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanleTor
{
	/// <summary>
	/// Class represents helper for work with Windows interface.
	/// </summary>
	public abstract class CWindows
	{
		//	
		//	HIEROGLIPHS SPELLED IN PSEUDO-RUSSIAN LATERS THE PHRASE "VANILLA STYLE"
		//	
		public const string VANILLA_STYLE_NAME = "Scan2Process";
		/// <summary>
		/// ApplyVanillaToString replaces this exact, case-sensitive text with VANILLA_STYLE_NAME.
		/// </summary>
		public const string EASY_SEPARATE_NAME = "EasySeparate";

		//	
		//	VANILLA COLOR PALETTE: /ALT-F7/ AND ENTER 'VANILLA -> STYLE' IN SEARCH 
		//	FIELD AND GET IT: 
		//	
		private static Color m_Vanilla	=		Color.FromArgb(255, 255, 204);
		private static Color m_Emerald	=		Color.FromArgb(0, 102, 102);
		private static Color m_Turquoise	=	Color.FromArgb(102, 153, 153);
		private static Color m_Aquamarine	=	Color.FromArgb(153, 204, 204);


		private static Color	m_Brass		=	Color.FromArgb(102, 102, 151);
		private static Color	ms_Rust		=	Color.FromArgb(153, 51, 0);
		private static Color	ms_Gold		=	Color.FromArgb(204, 204, 102);

		//	
		// This property is used when we run the application from VanillaDesktop.
		private static bool ms_bVanillaEnabled = false;


		//	
		//	Public
		//	
		/// <summary>
		/// Sets the application renderer for Windows XP style.
		/// </summary>
		public static void EnableXPStyle()
		{
			// Takes effect only if called before the first window is created.
			Application.EnableVisualStyles();
		}
		//	
		public static bool VanillaStyleEnabled
		{
			get
			{ 
				return ms_bVanillaEnabled;
			}
			set
			{
				ms_bVanillaEnabled = value; 
			}
		}

		//	
		// Returns certain icon depending on Vanilla style state.
		public static System.Drawing.Icon VanillaStyledIcon()
		{
			if (VanillaStyleEnabled)
			{
				return Properties.Resources.OCEIcon;
			}
			else
			{
				return Properties.Resources.EDESIcon;
			}
		}

		//	
		// Returns string with all 'EasySeparate' replaced by 'Scan2Process'
		public static string ApplyVanillaToString(string sESString)
		{
			// When disabled, the input is returned unchanged, null included. When enabled, a null
			// input throws.
			if (VanillaStyleEnabled)
			{
				return sESString.Replace(CWindows.EASY_SEPARATE_NAME,
										 CWindows.VANILLA_STYLE_NAME);
			}

			return sESString;
		}

		//	
		// This method changes visual components according to Vanilla style constraints.
		public static void ApplyVanillaStyle(ref Control control)
		{

			// Nothing happens unless VanillaStyleEnabled is set first. Clearing the flag later
			// does not undo colors already applied.
			if (!VanillaStyleEnabled)
			{
				return;
			}

			//	
			//	Set the color
			control.BackColor = CWindows.m_Vanilla;
			//	
			//	Set the text of component
			control.Text = CWindows.ApplyVanillaToString(control.Text);


			// Only the root and controls that have children get the vanilla back color; leaf
			// controls keep theirs. A control matching several type checks gets each change.
			foreach (Control controlItor in control.Controls)
			{
				//	
				//	Set Labels font
				if (controlItor is Label)
				{
					((Label)controlItor).ForeColor = CWindows.ms_Rust;
				}
				//	
				//	Set Checkboxes color
				if (controlItor is CheckBox)
				{
					((CheckBox)controlItor).ForeColor = CWindows.ms_Rust;
				}
				//	
				//	Set buttons color
				if (controlItor is Button)
				{
					((Button)controlItor).ForeColor = CWindows.ms_Rust;
				}
				//	
				//	Set toolstrip backcolor
				if (controlItor is ToolStrip)
				{
					((ToolStrip)controlItor).BackColor = m_Turquoise;
				}
				//	
				//	Set context menu colors
				//	and remove separators
				if (controlItor.ContextMenuStrip != null)
				{
					// Only top-level context menu items are styled; nested drop-downs are left as
					// they are.
					for (int i = 0; i < controlItor.ContextMenuStrip.Items.Count; i++)
					{
						if (controlItor.ContextMenuStrip.Items[i] is ToolStripSeparator)
						{
							// Separators are hidden, not removed, so item indexes stay valid
							// during the loop and for later code.
							controlItor.ContextMenuStrip.Items[i].Visible = false;
						}
						else if (controlItor.ContextMenuStrip.Items[i] is ToolStripMenuItem)
						{
							controlItor.ContextMenuStrip.Items[i].BackColor = CWindows.ms_Gold;
						}
					}
				}

				//	
				//	Set menustrip submenus colors
				//	and remove separators
				if (controlItor is MenuStrip)
				{
					((MenuStrip)controlItor).BackColor = m_Turquoise;


					// Top-level menu items keep their colors; their drop-down items and everything
					// deeper go through ApplyVanillaStyleSubMenus.
					for (int i = 0; i < ((MenuStrip)controlItor).Items.Count; i++)
					{
						if (((MenuStrip)controlItor).Items[i] is ToolStripMenuItem)
						{
							for (int j = 0; j < ((ToolStripMenuItem)((MenuStrip)controlItor).Items[i]).DropDownItems.Count; j++)
							{
								ToolStripItem mSubMenuItem = ((ToolStripMenuItem)((MenuStrip)controlItor).Items[i]).DropDownItems[j];
								ApplyVanillaStyleSubMenus(ref mSubMenuItem);
							}
						}
					}

				}
				//	
				//	Go to child controls
				if (controlItor.Controls.Count > 0)
				{
					// Copied to a local, because a foreach iteration variable cannot be passed by
					// ref.
					Control childControl = controlItor;
					ApplyVanillaStyle(ref childControl);
				}
			}
		}

		// Returns the submenu items to a certain state.
		private static void ApplyVanillaStyleSubMenus(ref ToolStripItem mMenuItem)
		{
			if (mMenuItem is ToolStripMenuItem)
			{
				// Recurses only into nested menu items. At each level separators are hidden, and
				// other item types are neither hidden nor painted.
				for (int k = 0; k < ((ToolStripMenuItem)mMenuItem).DropDownItems.Count; k++)
				{
					if (((ToolStripMenuItem)mMenuItem).DropDownItems[k] is ToolStripMenuItem)
					{
						ToolStripItem mSubMenuItem = ((ToolStripMenuItem)mMenuItem).DropDownItems[k];
						ApplyVanillaStyleSubMenus(ref mSubMenuItem);
					}
					else if (((ToolStripMenuItem)mMenuItem).DropDownItems[k] is ToolStripSeparator)
					{
						((ToolStripMenuItem)mMenuItem).DropDownItems[k].Visible = false;
					}
				}

			}
			else if (mMenuItem is ToolStripSeparator)
			{
				mMenuItem.Visible = false;
			}

			// Every item passed in ends with a gold back color, hidden separators included.
			mMenuItem.BackColor = ms_Gold;

		}
	}
}//	end of namespace
