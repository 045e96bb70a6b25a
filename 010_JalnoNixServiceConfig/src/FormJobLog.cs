using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Simple.FileFunctions;

namespace JalnoNixServiceConfig
{
    /// <summary>
    /// A service job's own output, shown as it is produced.
    ///
    /// ServiceJobLog names the job that is current for the entry, and this
    /// window follows it: it reads that job's log folder as it grows, and
    /// moves on to the next job when one starts.
    ///
    /// The window follows with FileFunctions' LogTail, which reports each
    /// line as it is written.
    ///
    /// Lines reach the box through a list taken under a lock and written to
    /// it on the UI thread by a timer: nothing appends to a control off its
    /// own thread, and a burst of lines does not become a burst of repaints.
    /// The box is read-only, but its caret still works, so anything in it can
    /// be selected and copied.
    /// </summary>
    internal sealed class FormJobLog : Form
    {
        // How often we look for a job that has started since the last look, or
        // for a folder we could not locate the first time around.
        private const int FolderCheckMilliseconds = 2000;

        // How often lines that have arrived get written into the window, so a
        // burst of lines all lands in one write rather than forcing a repaint
        // for every one of them.
        private const int AppendMilliseconds = 250;

        /// <summary>
        /// Path of the entry this window follows. ServiceJobLog uses it to find the current job and
        /// its folder, and LogWindowPlacement uses it to key the saved position.
        /// </summary>
        private readonly string _entryPath;

        /// <summary>
        /// Filled by OnLine, which LogTail may call off the UI thread, and by Append. It is only
        /// touched under _pendingSync, and the append timer drains it on the UI thread.
        /// </summary>
        private readonly List<string> _pending = new List<string>();
        private readonly object _pendingSync = new object();

        private readonly TextBox _log;
        private readonly Timer _folderTimer;
        private Timer _appendTimer;

        private readonly Panel _toolbar;
        private readonly Button _close;

        /// <summary>
        /// Null while no job is followed, or when the last attempt to follow a folder threw.
        /// </summary>
        private LogTail _tail;
        private string _watchedFolder;
        /// <summary>
        /// Null means no look has been made yet. Empty means the "no capture job" line has already
        /// been shown. Otherwise it holds the job last followed or reported, so the timer does not
        /// repeat itself.
        /// </summary>
        private string _watchedJob;

        public FormJobLog(string entryPath, string entryName)
        {
            _entryPath = entryPath;

            Text = "Log - " + entryName;

            // The same Notepad icon Windows gives a .txt file.
            var lIcon = LogIcon.Load();
            if (lIcon != null)
                Icon = lIcon;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(900, 520);
            MinimumSize = new Size(480, 260);
            ShowInTaskbar = true;

            _toolbar = new Panel { Dock = DockStyle.Bottom, Height = 40 };

            _close = new Button
            {
                Text = "&Close",
                Size = new Size(95, 30),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                UseVisualStyleBackColor = true
            };
            _close.Click += delegate { Close(); };

            var clear = new Button
            {
                Text = "C&lear",
                Size = new Size(95, 30),
                Location = new Point(10, 5),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                UseVisualStyleBackColor = true
            };
            clear.Click += delegate { _log.Clear(); };

            var export = new Button
            {
                Text = "&Export...",
                Size = new Size(95, 30),
                Location = new Point(115, 5),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                UseVisualStyleBackColor = true
            };
            export.Click += Export_Click;

            _toolbar.Controls.Add(clear);
            _toolbar.Controls.Add(export);
            _toolbar.Controls.Add(_close);

            _log = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                WordWrap = false,
                ScrollBars = ScrollBars.Both,
                Font = new Font("Consolas", 9.0f),
                BackColor = SystemColors.Window
            };

            Controls.Add(_log);
            Controls.Add(_toolbar);

            _folderTimer = new Timer { Interval = FolderCheckMilliseconds };
            _folderTimer.Tick += delegate { FollowCurrentJob(); };

            // Not started until the form is shown, so nothing is written into the box before it
            // has a handle.
            _appendTimer = new Timer { Interval = AppendMilliseconds };
            _appendTimer.Tick += delegate { FlushPending(); };

            AcceptButton = _close;

            // Hooked up last, so its Load handler runs after every size and MinimumSize above is
            // in place.
            LogWindowPlacement.Attach(this, entryPath);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The toolbar's width is only final once the form is laid out. After this the Right
            // anchor keeps the button in place. For example, a 900-wide toolbar gives x = 900 - 95
            // - 10 = 795.
            _close.Location = new Point(_toolbar.ClientSize.Width - _close.Width - 10, 5);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A first look straight away, rather than a blank window for the first two seconds.
            FollowCurrentJob();

            _folderTimer.Start();
            // Starting the append timer after the first look means the "Following" line is among
            // the first things written.
            _appendTimer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timers go first, so no tick can reach the tail while StopTail is disposing it.
            _folderTimer.Stop();
            _folderTimer.Dispose();

            _appendTimer.Stop();
            _appendTimer.Dispose();

            StopTail();

            base.OnFormClosed(e);
        }

        // -----------------------------------------------------------------
        // Following
        // -----------------------------------------------------------------

        /// <summary>
        /// Starts following the job currently named for this entry, and is
        /// called again by the folder timer so that a job started later, or a
        /// folder that could not be found at first, is picked up.
        /// </summary>
        private void FollowCurrentJob()
        {
            var lJobLogFile = ServiceJobLog.CurrentJob(_entryPath);

            if (string.IsNullOrEmpty(lJobLogFile))
            {
                // Only the very first empty answer is reported. An empty answer after a job has
                // been followed leaves the old tail running.
                if (_tail == null && _watchedJob == null)
                {
                    _watchedJob = string.Empty;
                    Append("No capture job found for this entry, so there is no log to follow.");
                }
                return;
            }

            // The same job is already followed, or has already been reported as unlocatable. Case
            // is ignored because these are Windows paths.
            if (string.Equals(lJobLogFile, _watchedJob, StringComparison.OrdinalIgnoreCase))
                return;

            var lFolder = ServiceJobLog.FolderFor(_entryPath);
            if (string.IsNullOrEmpty(lFolder))
            {
                // Only say as much once - the folder timer comes back every
                // couple of seconds, and repeating it would bury the log.
                if (!string.Equals(_watchedJob, lJobLogFile, StringComparison.OrdinalIgnoreCase))
                {
                    Append("Could not work out where " + Path.GetFileName(lJobLogFile) + " writes its log.");
                }
                _watchedJob = lJobLogFile;
                return;
            }

            // Read before StopTail clears _tail. It decides whether the line says the job changed.
            bool lFollowingAnother = _tail != null;

            // Detach before attaching. If the new folder throws, the old one
            // stops being followed rather than being followed under a stale
            // _watchedJob.
            StopTail();

            // Set before the LogTail is built. If that constructor throws, the timer still treats
            // this job as handled and does not retry it every two seconds.
            _watchedJob = lJobLogFile;
            _watchedFolder = lFolder;

            Append((lFollowingAnother ? "Job changed - now following " : "Following ")
                + Path.GetFileNameWithoutExtension(lJobLogFile)
                + " in " + lFolder);

            try
            {
                // OnLine is called for each new line in files matching today's pattern. It only
                // queues the line, because it may run on a thread other than the UI thread.
                _tail = new LogTail(
                    lFolder,
                    JobLogFolder.TodaysPattern(),
                    OnLine,
                    (Encoding)null,
                    500);
            }
            catch (Exception exc)
            {
                Append("Could not follow that folder: " + exc.Message);
            }
        }

        // -----------------------------------------------------------------
        // Output
        // -----------------------------------------------------------------

        private void OnLine(string line)
        {
            // The only work done on the tail's side is adding to the list. The UI write waits for
            // the timer.
            lock (_pendingSync)
            {
                _pending.Add(line);
            }
        }

        private void FlushPending()
        {
            // A tick or a final flush can arrive as the form is going away.
            if (IsDisposed)
                return;

            string[] lLines;

            lock (_pendingSync)
            {
                if (_pending.Count == 0)
                    return;

                // Copy and clear under the lock, and write outside it. A slow repaint then never
                // holds up the thread reporting new lines.
                lLines = _pending.ToArray();
                _pending.Clear();
            }

            try
            {
                // One append for the lot, so the box is scrolled and repainted
                // once however many lines came in since the last time.
                _log.AppendText(string.Join(Environment.NewLine, lLines) + Environment.NewLine);
            }
            catch (Exception)
            {
                // Nothing useful to do about a log that cannot be shown.
            }
        }

        /// <summary>
        /// A line of the window's own making - "now following X", "could not
        /// find the folder" - as opposed to one taken from the log.
        /// </summary>
        private void Append(string line)
        {
            // StopTail can run during closing. Lines queued after disposal would never be shown.
            if (IsDisposed)
                return;

            lock (_pendingSync)
            {
                _pending.Add(line);
            }
        }

        private void StopTail()
        {
            if (_tail == null)
                return;

            // Pick up whatever the service wrote since the last tick, so the
            // last of a run is not lost to the timing of closing.
            try { _tail.Poll(); } catch (Exception) { }

            try { _tail.Dispose(); } catch (Exception) { }
            _tail = null;

            // Pushes the polled lines into the box straight away. When the form is closing, the
            // timer that would do this has already been stopped.
            FlushPending();
        }

        private void Export_Click(object sender, EventArgs e)
        {
            // Saves only what the box holds. Anything removed with Clear is not exported.
            var lText = _log.Text;
            if (string.IsNullOrEmpty(lText))
            {
                MessageBox.Show(this, "There is nothing in the log to save.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var lDialog = new SaveFileDialog())
            {
                lDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                lDialog.DefaultExt = "txt";
                lDialog.Title = "Save the log";
                // The time is written without colons, so the suggested name is a valid Windows
                // file name.
                lDialog.FileName = "Processing Log " + DateTime.Now.ToString("yyyy-MM-dd HHmmss") + ".txt";

                // Starts in the followed log folder when it still exists. Otherwise the dialog
                // picks its own folder.
                if (!string.IsNullOrEmpty(_watchedFolder) && Directory.Exists(_watchedFolder))
                    lDialog.InitialDirectory = _watchedFolder;

                if (lDialog.ShowDialog(this) != DialogResult.OK)
                    return;

                try
                {
                    // UTF-8 with a byte-order mark, so editors that guess the encoding read
                    // non-ASCII lines correctly.
                    File.WriteAllText(lDialog.FileName, lText, new UTF8Encoding(true));
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, "The log could not be saved." + Environment.NewLine
                        + Environment.NewLine + exc.Message, Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
    }

    /// <summary>
    /// The icon Windows gives a log file - the Notepad one.
    ///
    /// An icon Windows cannot supply only loses the caption icon; the window
    /// itself is every bit as usable without it.
    /// </summary>
    internal static class LogIcon
    {
        /// <summary>
        /// Notepad's own icon, as a Form icon - for the log window itself.
        /// </summary>
        public static Icon Load()
        {
            try
            {
                var lNotepad = Path.Combine(Environment.SystemDirectory, "notepad.exe");
                // Without notepad.exe the window just keeps the default form icon.
                if (!File.Exists(lNotepad))
                    return null;

                return Icon.ExtractAssociatedIcon(lNotepad);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The same icon as a 16x16 picture.
        /// </summary>
        public static Image Small()
        {
            try
            {
                using (var lIcon = Load())
                {
                    if (lIcon == null)
                        return null;

                    using (var lBitmap = lIcon.ToBitmap())
                    {
                        // The caller owns the returned bitmap. The icon and the full-size bitmap
                        // are disposed here.
                        var lBox = new Bitmap(16, 16);

                        using (var lGraphics = Graphics.FromImage(lBox))
                        {
                            lGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            lGraphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            lGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            lGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                            // Scaled down explicitly with high-quality settings, rather than
                            // taking whichever icon frame ToBitmap produced.
                            lGraphics.DrawImage(lBitmap, new Rectangle(0, 0, 16, 16));
                        }

                        return lBox;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Remembers where the output window was put, so it reopens where it was
    /// last seen - on whichever monitor that is - rather than always in the
    /// middle of the screen.
    ///
    /// Kept in its own settings section, one set of values per entry.
    /// </summary>
    internal static class LogWindowPlacement
    {
        private const string Section = "ServiceLogWindows";

        // Never restore a window that would open entirely off-screen - left
        // there by a monitor that has since been unplugged or moved.
        private const int MinimumVisible = 80;

        public static void Attach(Form window, string entryPath)
        {
            if (window == null)
                return;

            var lKey = KeyFor(entryPath);
            if (string.IsNullOrEmpty(lKey))
                return;

            // Restore runs on Load, before the window is first shown, so the Manual start position
            // and bounds take effect. Save runs on FormClosing, while the window state can still
            // be read.
            window.Load += delegate { Restore(window, lKey); };
            window.FormClosing += delegate { Save(window, lKey); };
        }

        private static void Restore(Form window, string key)
        {
            try
            {
                int lLeft;
                // All four numbers must be present and parse. If any is missing, the constructor's
                // centred position stands.
                if (!TryParse(Read(key + "Left"), out lLeft))
                    return;

                int lTop;
                if (!TryParse(Read(key + "Top"), out lTop))
                    return;

                int lWidth;
                if (!TryParse(Read(key + "Width"), out lWidth))
                    return;

                int lHeight;
                if (!TryParse(Read(key + "Height"), out lHeight))
                    return;

                // Stored sizes below the form's minimum are raised to it before the reachability
                // check, so the check uses the size the window will actually get.
                if (lWidth < window.MinimumSize.Width)
                    lWidth = window.MinimumSize.Width;
                if (lHeight < window.MinimumSize.Height)
                    lHeight = window.MinimumSize.Height;

                if (!IsReachable(lLeft, lTop, lWidth, lHeight))
                    return;

                // Manual start position is required. Otherwise CenterScreen overrides the bounds
                // set next.
                window.StartPosition = FormStartPosition.Manual;
                window.Bounds = new Rectangle(lLeft, lTop, lWidth, lHeight);

                // Maximize is applied after the bounds, so un-maximizing returns to the saved
                // rectangle.
                if (string.Equals(Read(key + "Max"), "1", StringComparison.Ordinal))
                    window.WindowState = FormWindowState.Maximized;
            }
            catch (Exception)
            {
            }
        }

        private static void Save(Form window, string key)
        {
            try
            {
                // A maximized or a minimized window's Bounds is whatever the
                // monitor's working area is that moment; where it actually was
                // is its RestoreBounds.
                var lBounds = window.WindowState == FormWindowState.Normal
                    ? window.Bounds
                    : window.RestoreBounds;

                // A zero or negative size cannot be restored, so nothing is saved and the old
                // values stay.
                if (lBounds.Width <= 0 || lBounds.Height <= 0)
                    return;

                Write(key + "Left", Format(lBounds.Left));
                Write(key + "Top", Format(lBounds.Top));
                Write(key + "Width", Format(lBounds.Width));
                Write(key + "Height", Format(lBounds.Height));
                // Minimized counts as not maximized, so the window never reopens minimized.
                Write(key + "Max", window.WindowState == FormWindowState.Maximized ? "1" : "0");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A prefix for one entry's values in the section - its own file stem,
        /// with anything but letters and digits replaced.
        /// </summary>
        private static string KeyFor(string entryPath)
        {
            if (string.IsNullOrWhiteSpace(entryPath))
                return null;

            string lStem;
            try
            {
                lStem = Path.GetFileNameWithoutExtension(entryPath);
            }
            catch (Exception)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(lStem))
                return null;

            // Only letters, digits and underscore.
            var lSafe = new System.Text.StringBuilder(lStem.Length + 1);
            foreach (char c in lStem)
                lSafe.Append(char.IsLetterOrDigit(c) ? c : '_');
            // The trailing underscore separates the stem from the value names. For example, "Job
            // A.sic" gives "Job_A_", and its values are "Job_A_Left", "Job_A_Top" and so on.
            lSafe.Append('_');

            return lSafe.ToString();
        }

        private static bool IsReachable(int left, int top, int width, int height)
        {
            var lWindow = new Rectangle(left, top, width, height);

            foreach (var lScreen in Screen.AllScreens)
            {
                var lVisible = Rectangle.Intersect(lScreen.WorkingArea, lWindow);
                if (lVisible.IsEmpty)
                    continue;

                // The window must overlap a single screen's working area by at least 80 pixels
                // across, and 80 down, or its whole height if it is shorter. For example, a window
                // showing 100x90 on one screen passes, but one showing 100x40 fails.
                if (lVisible.Width >= MinimumVisible
                    && lVisible.Height >= Math.Min(MinimumVisible, height))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool TryParse(string text, out int value)
        {
            value = 0;
            // Invariant culture on both sides, so a value written under one locale still reads
            // back under another.
            return !string.IsNullOrWhiteSpace(text)
                && int.TryParse(text, System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        private static string Format(int value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Empty when there is nothing to read or the setting cannot be
        // opened - the caller takes that as "no value saved" and centres the
        // window.
        private static string Read(string name)
        {
            try
            {
                return Reg32.GetVBSetting(name, Section, string.Empty);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static void Write(string name, string value)
        {
            try
            {
                Reg32.SetVBSetting(name, Section, value);
            }
            catch (Exception)
            {
            }
        }
    }
}
