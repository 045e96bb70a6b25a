using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BarcodeConfigurator;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfiguratorExample
{
    /// <summary>
    /// Does the part of the dialog's caller (the coversheet designer's barcode control, not in the
    /// repo): opens frmConfigurationForm on a barcode and, after the dialog closes, prints the
    /// settings the barcode now holds. Arguments: [symbology] [code].
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            SimpleCoverSheetShared.COEMLocalizer.Initialize();

            BarcodeProfessional barcode = new BarcodeProfessional();
            barcode.Symbology = args.Length > 0 ? (Symbology)Enum.Parse(typeof(Symbology), args[0], true) : Symbology.Code128;
            barcode.Code = args.Length > 1 ? args[1] : "1234567890";
            barcode.Text = "Coversheet";

            using (frmConfigurationForm form = new frmConfigurationForm(GraphicsUnit.Millimeter, barcode))
            {
                form.PropertyChanged += (sender, e) => Console.WriteLine("changed: " + e.PropertyName);
                Console.WriteLine("dialog: " + form.ShowDialog());
            }

            foreach (PropertyInfo property in typeof(BarcodeProfessional).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                Console.WriteLine(property.Name + " = " + property.GetValue(barcode, null));
            Console.WriteLine("Font = " + TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(barcode.Font));
            Console.WriteLine("ForeColor = " + barcode.ForeColor.Name);
            Console.WriteLine("BackColor = " + barcode.BackColor.Name);
            return 0;
        }
    }
}
