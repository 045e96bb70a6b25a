using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// This class allows you to edit images using the Image Editor.  It is the same as the standard Image Editor,
	/// with the added ability to open TIFF images.
	/// </summary>
	public class CImageEditor : System.Drawing.Design.ImageEditor
	{
		/// <summary>
		/// The dialog is created on first use and kept, so later edits through the same editor
		/// reuse it.
		/// </summary>
		private OpenFileDialog m_ofdFileDialog = null;
		/// <summary>
		/// Returns the file extensions it supports.  Adds tiff and tif to the list of supported formats.
		/// </summary>
		/// <returns></returns>
		protected override string[] GetExtensions()
		{
			// AddExtensions skips entries already in the base list, so tiff and tif are listed
			// once even if the base editor already reports them.
			return this.AddExtensions(base.GetExtensions(), new string[] { "tiff", "tif" });
		}

		/// <summary>
		/// Performs all necessary functions to edit the value passed in.
		/// </summary>
		/// <param name="context">Contains the context in which the editing is to occur.  Implementation of the ITypeDescriptorContext class.</param>
		/// <param name="provider">Provides the object where editing is to occur.</param>
		/// <param name="value">The current value being edited.  It is returned unchanged if no file is chosen.</param>
		/// <returns></returns>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// Without a Windows Forms editor service there is no UI to host the dialog, so the
			// value comes back unchanged.
			if (provider == null || provider.GetService(typeof(IWindowsFormsEditorService)) == null) return value;

			if (m_ofdFileDialog == null)
			{
				m_ofdFileDialog = new OpenFileDialog();
			}

			string sFilter = CImageEditor.CreateFilterEntry(this);

			// Each extender type becomes one more filter entry, joined with "|". The dialog reads
			// "|" as its entry separator.
			Type[] types = GetImageExtenders();

			for (int i = 0; i < types.Length; i++)
			{
				ImageEditor ie = System.Activator.CreateInstance(types[i], BindingFlags.Default | BindingFlags.CreateInstance, null, null, null) as ImageEditor;
				if (ie == null)
				{
					continue;
				}
				else if (types[i] == typeof(ImageEditor))
				{
					// The plain ImageEditor type is skipped, because this editor's own entry
					// already heads the filter.
					continue;
				}
				else if (ie == null)
				{
					continue;
				}

				sFilter += "|" + CImageEditor.CreateFilterEntry(ie);

			}
			m_ofdFileDialog.Filter = sFilter;

			if (m_ofdFileDialog.ShowDialog() == DialogResult.OK)
			{

				//BugFix 512 - Cannot load all images
				//Don't use FromFile cause this builds an image with a 'locked filestream'
				//...which leads to various GDI issues when, for example, writing the image
				//...Rather than using the 'FromFile' method, hide the underlying file
				//...from the Graphics(+) lib, and only essentially hand it a Stream..
				//Use the existing file Stream method instead..
				using (var stream = new FileStream(m_ofdFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					value = this.LoadFromStream(stream);
				}
			}
			// If the dialog is cancelled, the value passed in is returned as it was.
			return value;
		}

		/// <summary>
		/// Keeps the original order and appends only missing extensions. The match is
		/// case-sensitive, so "TIF" and "tif" would both be kept.
		/// </summary>
		private string[] AddExtensions(string[] extensionsList, string[] extensionsToAdd)
		{
			List<string> newExtensionsList = new List<string>(extensionsList);
			for (int i = 0; i < extensionsToAdd.Length; ++i)
			{
				if (!newExtensionsList.Contains(extensionsToAdd[i]))
				{
					newExtensionsList.Add(extensionsToAdd[i]);
				}
			}
			return newExtensionsList.ToArray();

		}
	}
}
