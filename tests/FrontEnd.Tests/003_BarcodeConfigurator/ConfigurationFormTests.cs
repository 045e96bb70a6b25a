/*
 * These tests run the barcode settings dialog through DialogDriver, each building a driver on a
 * fresh BarcodeProfessional source inside a using block. Some tests show the form modeless, set
 * its controls directly and read the result off the preview control. Others queue steps with Then
 * and Answer and call ShowDialog, so the driver's timer clicks the buttons and answers the boxes
 * while the dialog's own loop runs. Outcomes are read from Preview, from the source after OK or
 * Cancel, from the captions in Answered and from the RegSettings flags. The driver deletes the
 * warning registry key on creation and on disposal, so each test starts with no warning flags set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BarcodeConfigurator;
using BarcodeConfigurator.BarcodeTypes;
using Microsoft.Win32;
using Neodynamic.WinControls.BarcodeProfessional;
using Xunit;

namespace FrontEnd.Tests.Part003
{
    /// <summary>
    /// The barcode settings dialog (003) as its caller uses it: opened on a barcode, edited, and
    /// closed with OK or Cancel.
    /// </summary>
    public class ConfigurationFormTests
    {
        /// <summary>
        /// Every source carries the same ten-digit code, so a test can check that it survives a
        /// type switch and can compare decoded text against it.
        /// </summary>
        private static BarcodeProfessional Barcode(Symbology symbology)
        {
            return new BarcodeProfessional { Symbology = symbology, Code = "1234567890" };
        }

        [Fact]
        public void ChoosingATypeSwitchesThePreviewAndItsPanel()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                ListBox list = d.Get<ListBox>("lstBarcodeTypes");
                // The list items are Symbology-to-name pairs, and only the displayed names are
                // compared here.
                List<string> names = list.Items.Cast<KeyValuePair<Symbology, string>>().Select(i => i.Value).ToList();
                Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
                // The list holds exactly 24 types.
                Assert.Equal(24, names.Count);
                Assert.DoesNotContain("MicroPdf417", names);

                // SelectType sets SelectedValue and then pumps messages for 100 ms, so the
                // selection handler has rebuilt the preview and its panel before the asserts run.
                d.SelectType(Symbology.DataMatrix);

                Assert.Equal(Symbology.DataMatrix, d.Preview.Symbology);
                Assert.Equal("DataMatrix", d.Get<Label>("lblBarcodeName").Text);
                // Editor calls First, which throws when no section holds a control of that name,
                // so a missing DataMatrix panel fails at this call rather than at NotNull.
                Assert.NotNull(d.Editor("DataMatrixModuleSize"));
                // The code entered for Code128 is carried over unchanged to the new type.
                Assert.Equal("1234567890", d.Preview.Code);
            }
        }

        [Fact]
        public void TypeSettingsReachThePreviewInInches()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code39)))
            {
                // Show pumps messages for 300 ms after showing the form, so the preview has been
                // drawn before any edit.
                d.Show();
                // A value box takes millimetres and hands on inches.
                d.Editor("BarHeight").Controls.OfType<TextBox>().Single().Text = "25.4";
                // 25.4 mm is exactly one inch, so BarHeight should read 1, compared to three
                // decimals.
                Assert.Equal(1f, d.Preview.BarHeight, 3);

                // The spinner raises its change with itself as sender, so it reaches the preview.
                d.Editor("BarRatio").Controls.OfType<NumericUpDown>().Single().Value = 3;
                Assert.Equal(3, d.Preview.BarRatio);
            }
        }

        /// <summary>
        /// Code128 runs with the preview drawing normally, and Code39 runs with a sample that puts
        /// the preview into error first.
        /// </summary>
        [Theory]
        [InlineData(Symbology.Code128, null)]
        [InlineData(Symbology.Code39, "ab")]
        public void AValueThePreviewCannotDrawIsRolledBack(Symbology symbology, string blankingSample)
        {
            using (DialogDriver d = new DialogDriver(Barcode(symbology)))
            {
                d.Show();
                // A sample the type can't draw blanks the preview; the value is refused all the same.
                if (blankingSample != null)
                    d.Get<TextBox>("txtDummyValue").Text = blankingSample;
                CBaseValueboxControl barWidth = (CBaseValueboxControl)d.Editor("BarWidth");
                float before = d.Preview.BarWidth;

                // Zero is a width the preview cannot draw; the pump lets the refusal box open, and
                // the driver's Step closes it because it is not a yes/no box.
                barWidth.Value = 0;
                DialogDriver.Pump();

                // The refusal raises exactly one box in both cases.
                Assert.Single(d.Answered);
                // The box shows millimetres to one decimal, so the value comes back as 0.5 mm.
                Assert.Equal(before, d.Preview.BarWidth, 3);
                Assert.Equal(before, barWidth.Value, 3);
                // ErrorOccured stays true only where the sample had already blanked the preview;
                // refusing the width does not clear it.
                Assert.Equal(blankingSample != null, d.Preview.ErrorOccured);
            }
        }

        [Fact]
        public void Interleaved2of5PreviewDrawsItsBarRatioAndCheckDigit()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Interleaved2of5)))
            {
                d.Show();
                // The width is recorded before the change, because a larger ratio widens the wide
                // bars and so the whole symbol.
                int width = d.Preview.Width;
                d.Editor("BarRatio").Controls.OfType<NumericUpDown>().Single().Value = 3;
                Assert.True(d.Preview.Width > width);

                // 1234567890 with its mod 10 check digit 5, and a leading 0 for an even count.
                Assert.Equal("012345678905", Decoded(d.Preview));
            }
        }

        [Fact]
        public void CodabarPreviewCarriesItsCheckCharacterOnlyWhenAdded()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Codabar)))
            {
                d.Show();
                // The ratio is set the same way as in the Interleaved 2 of 5 test before anything
                // is decoded.
                d.Editor("BarRatio").Controls.OfType<NumericUpDown>().Single().Value = 3;
                // A + 1234567890 + B: 16 + 45 + 17 = 78, and 78 + 2 is a multiple of 16.
                Assert.Equal("A12345678902B", Decoded(d.Preview));
                ((CheckBox)d.Editor("AddChecksum")).Checked = false;
                // With AddChecksum cleared, the 2 disappears from between the data and the stop
                // character.
                Assert.Equal("A1234567890B", Decoded(d.Preview));
            }
        }

        /// <summary>
        /// Decoded renders the preview into a bitmap of the control's own size and reads it back
        /// with ZXing. ReturnCodabarStartEnd keeps the start and stop letters in the result, which
        /// the Codabar test compares against.
        /// </summary>
        private static string Decoded(Control preview)
        {
            using (Bitmap bitmap = new Bitmap(preview.Width, preview.Height))
            {
                preview.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                // When nothing decodes, Decode returns null and reading Text throws, which fails
                // the test.
                return new ZXing.BarcodeReader { Options = { ReturnCodabarStartEnd = true } }.Decode(bitmap).Text;
            }
        }

        /// <summary>
        /// "ab" holds lowercase letters that plain Code39 cannot encode. Switching to Extended,
        /// whose full-ASCII mode covers them, clears the error without any box being raised.
        /// </summary>
        [Fact]
        public void AfterACodeThePreviewCannotDrawAValidChangeDrawsAgain()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code39)))
            {
                d.Show();
                d.Get<TextBox>("txtDummyValue").Text = "ab";
                Assert.True(d.Preview.ErrorOccured);

                ((CheckBox)d.Editor("Extended")).Checked = true;
                // The pump lets the checkbox handler redraw the preview before ErrorOccured is
                // read.
                DialogDriver.Pump();

                Assert.Empty(d.Answered);
                Assert.True(d.Preview.Extended);
                Assert.False(d.Preview.ErrorOccured);
            }
        }

        [Fact]
        public void MainDimensionBoxesShowTheirWholeValue()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code39)))
            {
                d.Show();
                TextBox barHeight = d.Editor("BarHeight").Controls.OfType<TextBox>().Single();
                // The Code39 default bar height is shown as 12.7 mm, which is half an inch.
                Assert.Equal("12.7", barHeight.Text);
                // The box's client area must be at least as wide as the rendered text, so no digit
                // is cut off.
                Assert.True(barHeight.ClientSize.Width >= TextRenderer.MeasureText(barHeight.Text, barHeight.Font).Width);
            }
        }

        [Fact]
        public void FontColoursRotationAndAlignmentReachThePreview()
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                d.Show();
                // Each of these editors is set directly while the form is shown, and every change
                // must appear on the preview with no OK click.
                d.Get<RadioButton>("rbt270").Checked = true;
                d.Get<CColorComboControl>("cboBarsColor").Color = Color.Navy;
                d.Get<CFontPropertiesControl>("fpcFontProperties").BarcodeFont = new Font(FontFamily.GenericSerif, 12f);

                Assert.Equal(Rotate.Rotate270, d.Preview.Rotate);
                Assert.Equal(Color.Navy, d.Preview.BarColor);
                Assert.Equal(12f, d.Preview.Font.Size);
            }
        }

        [Theory]
        [InlineData(Alignment.BelowAndCenter, Alignment.AboveAndCenter)]
        [InlineData(Alignment.AboveAndRight, Alignment.BelowAndRight)]
        public void TextAndCodeNeverShareAPosition(Alignment code, Alignment movedCode)
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                CAlignmentEditorControl codeEditor = d.Get<CAlignmentEditorControl>("alcCodeAlignment");
                CAlignmentEditorControl textEditor = d.Get<CAlignmentEditorControl>("alcTextAlignment");
                // The code position is set first, so the text change that follows collides with
                // it.
                codeEditor.Alignment = code;

                // Putting the text where the code is moves the code to the other row (+/- 3).
                textEditor.Alignment = code;

                // BelowAndCenter moves to AboveAndCenter and AboveAndRight moves to BelowAndRight,
                // so the horizontal part is kept and only the row flips. The editor and the
                // preview agree on this.
                Assert.Equal(movedCode, codeEditor.Alignment);
                Assert.Equal(code, textEditor.Alignment);
                Assert.Equal(movedCode, d.Preview.CodeAlignment);
                Assert.Equal(code, d.Preview.TextAlignment);
            }
        }

        [Fact]
        public void OkWritesTheResultsBackAndCancelDoesNot()
        {
            List<string> changed = new List<string>();
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                // Every PropertyChanged name the form raises during the session is collected here.
                d.Form.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                // The steps wait in the queue until ShowDialog starts the modal loop. The timer
                // then posts them one per tick through BeginInvoke, and the last one clicks OK.
                d.Then(() => d.SelectType(Symbology.QRCode))
                 .Then(() => { d.Get<RadioButton>("rbt90").Checked = true; })
                 .Then(() => d.Get<Button>("btnOK").PerformClick());

                Assert.Equal(DialogResult.OK, d.ShowDialog());
                Assert.Equal(Symbology.QRCode, d.Source.Symbology);
                Assert.Equal(Rotate.Rotate90, d.Source.Rotate);
                // BarWidth is compared to three decimals, so any width that rounds to 0.020 inch
                // passes.
                Assert.Equal(0.02f, d.Source.BarWidth, 3);
                Assert.Contains("Symbology", changed);
                // OK reports Symbology as changed but not DisplayCode, which the script never
                // touched.
                Assert.DoesNotContain("DisplayCode", changed);
                // No box opens on the way, so QRCode with OK raises no warning.
                Assert.Empty(d.Answered);
            }

            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                d.Then(() => d.SelectType(Symbology.EAN13))
                 .Then(() => d.Get<Button>("btnCancel").PerformClick());

                Assert.Equal(DialogResult.Cancel, d.ShowDialog());
                // After Cancel, the source keeps its original type even though EAN13 was chosen in
                // the dialog.
                Assert.Equal(Symbology.Code128, d.Source.Symbology);
            }
        }

        [Fact]
        public void TheCopyGoesOnPastAnEmptySourceValue()
        {
            BarcodeProfessional source = Barcode(Symbology.UPCA);
            // A null supplement code is the empty value that the copy back to the source has to
            // step over.
            source.EanUpcSupplementCode = null;
            using (DialogDriver d = new DialogDriver(source))
            {
                d.Then(() =>
                {
                    // The supplement control is reached through two private fields: the form's
                    // active type panel, then its supplement control.
                    CBarcodeTypeBase panel = DialogDriver.Field<CBarcodeTypeBase>(d.Form, "m_btbActiveControlSet");
                    DialogDriver.Field<CSupplementControl>(panel, "m_cscSupplementControl").EanUpcSupplementSeparation = 0.5f;
                })
                 .Then(() => d.Get<Button>("btnOK").PerformClick());

                Assert.Equal(DialogResult.OK, d.ShowDialog());
                Assert.Empty(d.Answered);
                // The separation still reaches the source despite the null code, and no error box
                // was raised.
                Assert.Equal(0.5f, source.EanUpcSupplementSeparation, 3);
            }
        }

        [Fact]
        public void Code128WithoutChecksumWarnsAndNoKeepsTheDialogOpen()
        {
            BarcodeProfessional source = Barcode(Symbology.Code39);
            using (DialogDriver d = new DialogDriver(source))
            {
                // These starting values differ from what the step should record, so the asserts
                // fail if the step never runs.
                bool openAfterNo = false;
                Symbology sourceAfterNo = Symbology.UPCA;
                d.Then(() => d.SelectType(Symbology.Code128))
                 .Then(() => { ((CheckBox)d.Editor("AddChecksum")).Checked = false; })
                 .Then(() => d.Get<Button>("btnOK").PerformClick())
                 .Answer(DialogDriver.Click("btnNo", true))
                 .Then(() =>
                 {
                     // Still open, and nothing written back yet.
                     openAfterNo = d.Form.Visible;
                     sourceAfterNo = d.Source.Symbology;
                     d.Get<Button>("btnOK").PerformClick();
                 })
                 .Answer(DialogDriver.Click("btnYes", false));

                // The first OK is answered No with "show again" kept. The second OK is answered
                // Yes with it cleared, and only then does the dialog close.
                Assert.Equal(DialogResult.OK, d.ShowDialog());
                Assert.True(openAfterNo);
                Assert.Equal(Symbology.Code39, sourceAfterNo);
                // Both OK clicks raised the same warning caption.
                Assert.Equal(new[] { "Code128 Checksum Warning", "Code128 Checksum Warning" }, d.Answered);
                Assert.Equal(Symbology.Code128, d.Source.Symbology);
                Assert.False(d.Source.AddChecksum);
                // Clearing "show again" on the Yes answer stored false for this warning.
                Assert.False(RegSettings.Instance.ShowCode128ChecksumWarning);
            }

            // "Don't show again" holds: the next OK closes without asking.
            using (DialogDriver again = new DialogDriver(source))
            {
                // The new driver's constructor deleted the registry key, so the flag is set false
                // again before OK is clicked.
                RegSettings.Instance.ShowCode128ChecksumWarning = false;
                again.Then(() => again.Get<Button>("btnOK").PerformClick());
                Assert.Equal(DialogResult.OK, again.ShowDialog());
                // With the flag off, OK closes the dialog without raising any box.
                Assert.Empty(again.Answered);
            }
        }

        [Theory]
        [InlineData(false, "Code39 Warning")]
        [InlineData(true, "Extended Code39 Warning")]
        public void Code39WarnsForItsCharacterSet(bool extended, string caption)
        {
            BarcodeProfessional source = Barcode(Symbology.Code39);
            source.Extended = extended;
            using (DialogDriver d = new DialogDriver(source))
            {
                d.Then(() => d.Get<Button>("btnOK").PerformClick())
                 .Answer(DialogDriver.Click("btnYes", true));

                Assert.Equal(DialogResult.OK, d.ShowDialog());
                Assert.Equal(new[] { caption }, d.Answered);
                // Answering one kind of Code39 warning leaves the other kind's flag reading true.
                Assert.True(extended ? RegSettings.Instance.ShowCode39Warning : RegSettings.Instance.ShowCode39ExtendedWarning);
            }
        }

        [Theory]
        [InlineData("081", false)]
        [InlineData("912", true)]
        public void MacroPdf417FileIdTakesThreeDigitGroups(string fileId, bool refused)
        {
            using (DialogDriver d = new DialogDriver(Barcode(Symbology.Code128)))
            {
                // Cancel starts false, so it reads true afterwards only if the validator refused
                // the text.
                CTextValidatingEventArgs e = new CTextValidatingEventArgs(fileId, false);
                // The validator is private and static, so it is reached by reflection and called
                // with a null sender.
                typeof(CBarcodeTypeBase).GetMethod("ValidateFileIDText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { null, e });

                Assert.Equal(refused, e.Cancel);
                // A refused ID also raises one box, which Step closes while the validator waits on
                // it; an accepted ID raises none.
                Assert.Equal(refused ? 1 : 0, d.Answered.Count);
            }
        }
    }
}
