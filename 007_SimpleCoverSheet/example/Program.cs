// Example host of 007's controls: does the part of the coversheet designer program (not in this
// repository) that puts the design frame on a form, creates a label through the designer host,
// connects to an ODBC data source and saves the page to XML and loads it back.
// Arguments: [unit: mm|inch|pixel] [paper: A4, Letter, ...] [ODBC DSN] [table] [xml file]
//            [/filter:Column=value] [/param:name=value] [--exit]
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SimpleCoversheet;
using SimpleCoversheet.Controls;
using SimpleCoverSheetShared;

namespace CoverSheetExample
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms runs its controls, and the designer services here, on a single-threaded
        /// apartment thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // The localizer is set up before the form is built, since the form's caption reads
            // ApplicationCaption.
            COEMLocalizer.Initialize();
            // Options are dropped so that only the positional arguments remain, in order; "--exit"
            // is instead looked for in the full args.
            string[] plain = args.Where(a => !a.StartsWith("/filter") && !a.StartsWith("/param") && !a.StartsWith("--")).ToArray();
            // The comparison is exact and case-sensitive: "inch" and "pixel" pick those units, and
            // any other value, or none, gives millimeters.
            GraphicsUnit unit = Pick(plain, 0, "mm") == "inch" ? GraphicsUnit.Inch : Pick(plain, 0, "mm") == "pixel" ? GraphicsUnit.Pixel : GraphicsUnit.Millimeter;
            Application.Run(new ExampleForm(unit, Pick(plain, 1, "A4"), Pick(plain, 2, "coversheet"), Pick(plain, 3, "customers"),
                Pick(plain, 4, Path.Combine(Path.GetTempPath(), "coversheet-page.xml")), args.Contains("--exit")));
        }

        /// <summary>
        /// Returns the positional value at index, or the fallback when fewer values were given;
        /// e.g. with only "inch" passed, index 1 yields "A4".
        /// </summary>
        private static string Pick(string[] values, int index, string fallback)
        {
            return values.Length > index ? values[index] : fallback;
        }
    }

    /// <summary>
    /// Holds the settings from the command line and, once shown, builds the page, the label, the
    /// data binding and the XML round trip.
    /// </summary>
    internal class ExampleForm : Form
    {
        private readonly CDesignSurfaceControl frame = new CDesignSurfaceControl { Dock = DockStyle.Fill };
        private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 320 };
        /// <summary>
        /// The form's one design surface; its designer host owns the root and every component
        /// created below.
        /// </summary>
        private readonly DesignSurface surface = new DesignSurface();
        private readonly GraphicsUnit unit;
        private readonly string paper, dsn, table, xmlFile;
        private readonly bool exit;

        public ExampleForm(GraphicsUnit unit, string paper, string dsn, string table, string xmlFile, bool exit)
        {
            this.unit = unit; this.paper = paper; this.dsn = dsn; this.table = table; this.xmlFile = xmlFile; this.exit = exit;
            Text = COEMLocalizer.ApplicationCaption + " example";
            Size = new Size(1100, 800);
            Controls.Add(frame);
            Controls.Add(grid);
        }

        /// <summary>
        /// The work runs in OnShown rather than the constructor, so the form's handle exists for
        /// CreateGraphics and the design view has a shown parent.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // the page: a designer root sized to the paper, inside the frame with its rulers
            CPaperSizeCollection sizes = new CPaperSizeCollection(unit, new CPaperSizesFilter(EPaperSizes.epsISO216_A | EPaperSizes.epsAmerican));
            CPaperSize size = sizes[paper];
            Console.WriteLine("Paper: " + size.GetName(unit));
            // Loading with typeof(UserControl) makes a UserControl the host's RootComponent, which
            // the next lines take as the page.
            surface.BeginLoad(typeof(UserControl));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            Control root = (Control)host.RootComponent;
            float dpi;
            using (Graphics g = CreateGraphics())
                dpi = g.DpiX;
            // The paper size is taken as hundredths of an inch and turned into pixels at the
            // screen's DPI; e.g. 827 gives 8.27 in, at 96 DPI 793.92, cast down to 793 px.
            root.Size = new Size((int)CUtils.Convert(GraphicsUnit.Inch, GraphicsUnit.Pixel, size.Width / 100F, dpi),
                (int)CUtils.Convert(GraphicsUnit.Inch, GraphicsUnit.Pixel, size.Height / 100F, dpi));
            root.BackColor = Color.White;
            Panel page = new Panel { Size = root.Size, Location = new Point(20, 20) };
            Control view = (Control)surface.View;
            // the view lays the root at an offset inside it: shifted back, the page's corner is the
            // root's, so the rulers measure from the page
            view.Dock = DockStyle.None;
            // The width root.Right equals root.Left plus root.Width, so after the shift by
            // -root.Left the view ends exactly at the root's far edge; e.g. Left 10 and Width 793
            // place the view from -10 to 793.
            view.Bounds = new Rectangle(-root.Left, -root.Top, root.Right, root.Bottom);
            page.Controls.Add(view);
            frame.DesignPanel = page;
            frame.MeasureUnits = unit;
            frame.VisibleRulers = EVisibleRulers.scsVisibleBoth;
            frame.MouseTrackingOn = true;
            frame.SetDesignersHost(host);

            // a label made through the designer host, shown in the property grid when selected
            CTextLabel label = (CTextLabel)host.CreateComponent(typeof(CTextLabel), "label1");
            label.MeasureUnits = unit;
            label.Text = "Customer";
            // The same spot, roughly half an inch in, expressed in each unit: 40 px, 0.5 in or 12
            // mm.
            label.Position = new PointF(unit == GraphicsUnit.Pixel ? 40 : unit == GraphicsUnit.Inch ? 0.5F : 12, unit == GraphicsUnit.Pixel ? 40 : unit == GraphicsUnit.Inch ? 0.5F : 12);
            root.Controls.Add(label);
            ISelectionService selection = (ISelectionService)host.GetService(typeof(ISelectionService));
            // The handler is attached before the selection is set, so the grid already shows the
            // label when the form appears.
            selection.SelectionChanged += (s, a) => grid.SelectedObjects = selection.GetSelectedComponents().Cast<object>().ToArray();
            selection.SetSelectedComponents(new object[] { label });
            Console.WriteLine("Label: " + label.Text + " at " + label.Position + " " + unit + " = " + label.Location + " px");

            // the data connection and binding source on the ODBC data source
            CDataSourceConnection connection = (CDataSourceConnection)host.CreateComponent(typeof(CDataSourceConnection), "connection1");
            connection.DatabaseType = "MySQL";
            connection.ConnectionString = "DSN=" + dsn;
            bool connected = connection.TestConnection();
            Console.WriteLine("Connection " + connection.ConnectionString + " test: " + (connected ? "OK" : "failed"));
            System.Data.DataTable preview = null;
            if (connected)
            {
                Console.WriteLine("Tables: " + string.Join(", ", connection.GetConnectionTableNames()));
                // The preview's columns are the ones the binding source is configured with below;
                // a null preview skips the binding entirely.
                preview = CBindingSource.GetTableDataPreview(connection, table, 0);
                if (preview == null)
                    Console.WriteLine("Couldn't retrieve data from connection: table " + table);
            }
            if (preview != null)
            {
                CBindingSource source = (CBindingSource)host.CreateComponent(typeof(CBindingSource), "source1");
                string[] columns = preview.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray();
                source.SetDataSourceConfiguration(connection, table, columns);
                source.LoadData();
                Console.WriteLine("Rows of " + table + ": " + source.BindingSource.Rows.Count);
                foreach (System.Data.DataRow row in source.BindingSource.Rows)
                    Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
                label.DataSource = source;
                // Binds to the second column when there is more than one, otherwise to the only
                // one.
                label.DisplayMember = columns.Length > 1 ? columns[1] : columns[0];
                Console.WriteLine("Label bound to " + table + "." + label.DisplayMember);
            }

            // the page saved to XML and loaded back into a new label
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(xmlFile, settings))
            {
                // The label's XML is wrapped in a CTextLabel element, which the reader below moves
                // onto before ReadXml.
                writer.WriteStartElement("CTextLabel");
                label.WriteXml(writer);
                writer.WriteEndElement();
            }
            Console.WriteLine("Saved: " + xmlFile);
            CTextLabel loaded = new CTextLabel();
            using (XmlReader reader = XmlReader.Create(xmlFile))
            {
                // MoveToContent skips the XML declaration and whitespace, leaving the reader on
                // the CTextLabel element.
                reader.MoveToContent();
                loaded.ReadXml(reader);
            }
            Console.WriteLine("Loaded: " + loaded.Text + " at " + loaded.Position + " " + loaded.MeasureUnits + ", size " + loaded.SizeF);
            // Closing is queued with BeginInvoke, so the form closes after OnShown has returned
            // and a run with --exit ends on its own.
            if (exit)
                BeginInvoke(new Action(Close));
        }
    }
}
