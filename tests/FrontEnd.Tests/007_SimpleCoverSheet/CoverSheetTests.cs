/*
 * Checks the cover-sheet designer library: unit conversion, lookup of paper sizes, labels created
 * through a DesignSurface host, selecting a component from the strip, round trips through XML, a
 * type converter and binary serialization, property-grid metadata, and binding sources. Connect
 * and the two tests after it need an ODBC data source named "coversheet" whose customers table has
 * three rows and Id and Name columns. The other tests need no outside resource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SimpleCoversheet;
using SimpleCoversheet.Controls;
using SimpleCoversheet.Controls.TypeConverters;
using Xunit;

namespace FrontEnd.Tests.CoverSheet
{
    public class CoverSheetTests
    {
        [Fact]
        public void UnitsConvertBetweenMillimetreInchAndPixel()
        {
            // The last argument is the resolution in dpi. 25.4 mm is one inch, which is 96 pixels
            // at 96 dpi.
            Assert.Equal(96F, CUtils.Convert(GraphicsUnit.Millimeter, GraphicsUnit.Pixel, 25.4F, 96F), 2);
            Assert.Equal(1F, CUtils.Convert(GraphicsUnit.Millimeter, GraphicsUnit.Inch, 25.4F, 96F), 3);
            // 300 pixels at 300 dpi is one inch, which is 25.4 mm.
            Assert.Equal(25.4F, CUtils.Convert(GraphicsUnit.Pixel, GraphicsUnit.Millimeter, 300F, 300F), 2);
        }

        [Fact]
        public void PaperSizesAreFoundByNameInTheChosenUnits()
        {
            // The filter combines the ISO A series and the American sizes, so A4 and Letter are
            // present and B5 is not.
            CPaperSizeCollection sizes = new CPaperSizeCollection(GraphicsUnit.Inch, new CPaperSizesFilter(EPaperSizes.epsISO216_A | EPaperSizes.epsAmerican));
            // GetName includes the dimensions in the unit it is given, independent of the
            // collection's own unit.
            Assert.StartsWith("A4, 8.3 x 11.7", sizes["A4"].GetName(GraphicsUnit.Inch));
            Assert.StartsWith("A4, 210 x 297", sizes["A4"].GetName(GraphicsUnit.Millimeter));
            Assert.True(sizes.Contains("Letter"));
            // A size excluded by the filter is not in the collection at all, and the indexer
            // throws instead of returning null.
            Assert.Throws<KeyNotFoundException>(() => sizes["B5"]);
        }

        [Fact]
        public void LabelMadeThroughTheDesignerHostKeepsItsPositionInUnits()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                surface.BeginLoad(typeof(UserControl));
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                // The label is created through the host, so it is sited in the design container
                // that the last assertion checks.
                CTextLabel label = (CTextLabel)host.CreateComponent(typeof(CTextLabel), "label1");
                label.MeasureUnits = GraphicsUnit.Inch;
                label.Position = new PointF(1.234F, 0.5F);
                // The position is kept to two decimals, so 1.234 is stored as 1.23.
                Assert.Equal(new PointF(1.23F, 0.5F), label.Position);
                float dpi;
                using (Graphics g = label.CreateGraphics())
                    dpi = g.DpiX;
                // Location follows the rounded position: at 96 dpi, 1.23 × 96 = 118.08, which
                // rounds to pixel 118.
                Assert.Equal((int)Math.Round(1.23 * dpi), label.Location.X);
                Assert.Contains(label, host.Container.Components.Cast<IComponent>());
            }
        }

        [Fact]
        public void ClickingAComponentInTheStripSelectsIt()
        {
            using (DesignSurface surface = new DesignSurface())
            using (CDesignSurfaceControl frame = new CDesignSurfaceControl())
            {
                surface.BeginLoad(typeof(UserControl));
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                ISelectionService selection = (ISelectionService)host.GetService(typeof(ISelectionService));
                // The frame has to be given the host before the component is created, so the
                // non-visual component shows up in its strip.
                frame.SetDesignersHost(host);
                IComponent connection = host.CreateComponent(typeof(CDataSourceConnection), "connection1");
                List<object> shown = new List<object>();
                selection.SelectionChanged += (s, e) => shown.AddRange(selection.GetSelectedComponents().Cast<object>());

                // Each strip label carries its component in Tag. Setting Selected is what a click
                // does.
                frame.ComponentsPanel.Controls.OfType<CCustomLabel>().Single(l => l.Tag == connection).Selected = true;

                // An exact comparison proves that selection changed once and that only the
                // connection was selected.
                Assert.Equal(new object[] { connection }, shown);
            }
        }

        [Fact]
        public void IndentedLabelXmlLoadsBackEveryProperty()
        {
            CTextLabel label = new CTextLabel { MeasureUnits = GraphicsUnit.Millimeter, Text = "Invoice", Position = new PointF(12.5F, 30F) };
            StringWriter text = new StringWriter();
            // Indenting adds whitespace nodes, so this checks that ReadXml skips them while
            // reading.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                // WriteXml writes only the label's content. The caller supplies the enclosing
                // element, and MoveToContent positions the reader on it.
                writer.WriteStartElement("CTextLabel");
                label.WriteXml(writer);
                writer.WriteEndElement();
            }
            CTextLabel loaded = new CTextLabel();
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.MoveToContent();
                loaded.ReadXml(reader);
            }
            Assert.Equal("Invoice", loaded.Text);
            Assert.Equal(new PointF(12.5F, 30F), loaded.Position);
            Assert.Equal(GraphicsUnit.Millimeter, loaded.MeasureUnits);
        }

        [Fact]
        public void PositionConverterReadsWhatItWrites()
        {
            CPointFConverter converter = new CPointFConverter();
            string written = (string)converter.ConvertTo(null, null, new PointF(1.5F, 2F), typeof(string));
            Assert.Equal(new PointF(1.5F, 2F), converter.ConvertFrom(null, null, written));
            // A single number cannot form a point, and the converter throws ApplicationException
            // for it.
            Assert.Throws<ApplicationException>(() => converter.ConvertFrom(null, null, "1.5"));
        }

        [Fact]
        public void PropertyGridShowsLocalizedNames()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(new CTextLabel());
            // The display name and category come from the type's attributes as the property grid
            // reads them.
            Assert.Equal("Position", properties["Position"].DisplayName);
            Assert.Equal("Layout", properties["Position"].Category);
        }

        [Fact]
        public void BindingSourceWithoutConnectionWritesXml()
        {
            CBindingSource source = new CBindingSource();
            StringWriter text = new StringWriter();
            // Fragment conformance is needed because WriteXml is called without a root element of
            // its own.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                source.WriteXml(writer);
            // Without a connection, DatabaseType is written as an empty element while the property
            // itself stays null.
            Assert.Contains("<DatabaseType />", text.ToString());
            Assert.Null(source.DatabaseType);

            source.Refresh();
            // Refresh without a connection does not throw and leaves an empty list.
            Assert.Empty(((IListSource)source).GetList());
        }

        [Fact]
        public void ControlComesBackFromBinarySerializationWithItsProperties()
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new MemoryStream();
            // Size is derived from SizeF, so the comparison of Size below checks that the derived
            // value is rebuilt on deserialization.
            var control = new CCustomizedUserControl { SizeF = new SizeF(30, 10) };
            formatter.Serialize(stream, control);
            stream.Position = 0;

            var copy = (CCustomizedUserControl)formatter.Deserialize(stream);
            Assert.Equal(new SizeF(30, 10), copy.SizeF);
            Assert.Equal(control.Size, copy.Size);
        }

        [Fact]
        public void LabelInAFormFollowsItsParentAndItsBoundList()
        {
            using (Form form = new Form())
            {
                CTextLabel label = new CTextLabel();
                bool parentChanged = false;
                // Adding the label to the form's controls raises ParentChanged.
                label.ParentChanged += delegate { parentChanged = true; };
                form.Controls.Add(label);
                Assert.True(parentChanged);

                var names = new BindingList<string> { "Anna", "Bob" };
                label.DataSource = names;
                // ResetBindings makes the label handle a list reset while it is bound. Passing
                // means no exception.
                names.ResetBindings();
            }
        }

        /// <summary>The ODBC data source "coversheet" on the local MariaDB (./run.sh services).</summary>
        private static CDataSourceConnection Connect()
        {
            // The DSN supplies the server and credentials. DatabaseType has to be set here, and
            // the binding source later reports it.
            return new CDataSourceConnection { DatabaseType = "MySQL", ConnectionString = "DSN=coversheet" };
        }

        [Fact]
        public void ConnectionTestsAndListsTheTables()
        {
            CDataSourceConnection connection = Connect();
            Assert.True(connection.TestConnection());
            Assert.Contains("customers", connection.GetConnectionTableNames());
        }

        [Fact]
        public void BindingSourceLoadsTheRowsOfItsColumns()
        {
            CBindingSource source = new CBindingSource();
            // Only the two named columns are loaded, so the column count is 2 whatever else the
            // table holds.
            source.SetDataSourceConfiguration(Connect(), "customers", new[] { "Id", "Name" });
            source.LoadData();
            Assert.Equal(3, source.BindingSource.Rows.Count);
            Assert.Equal(2, source.BindingSource.Columns.Count);
            // The binding source takes DatabaseType from the connection it was given.
            Assert.Equal("MySQL", source.DatabaseType);
        }
    }
}
