/*
 * Shows log messages in a read-only rich text box that also serves as an ILogTarget. Every message
 * goes through doLog, which records the last text per level, counts errors and warnings, forwards
 * the text to LogCentral and, while WantWriteLogToDisk is on, buffers a timestamped line for
 * WriteLogToFile. Messages at or above MinimumLogLevel are split at HTML anchors into plain and
 * link fragments, which doLogFragments appends through SyncOrAsyncInvoke. Links are inserted under
 * random numeric keys kept in _urlMap, and OnLinkClicked resolves them back before raising its
 * events. Past a configured length, the visible text is cleared.
 */
namespace NorvoFen.RuntimeGui.MiscControls
{
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Resources = Properties.Resources;
    using SolsaRel;
    using SolsaRel.SkinningConfiguration;
    using NorvoFen.RuntimeGui.ExtendedControls;

    #region Using Directives
    using NorvoFen.CommonInterfaces;
    using System.Collections.Generic;
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using Ralvenor.VoyagerLibrary.WinForms.Common;
    using Ralvenor.VoyagerLibrary.Common;
    using System.Configuration;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using Ralvenor.VoyagerLibrary.Logging;

    #endregion

    public class LoggingRichEditControl : ExtendedRichTextBox, ILogTarget
    {
        public LoggingRichEditControl()
        {
            InitializeComponent();

            // Settings are read only at run time. In the designer both fields stay false and zero,
            // so checkClearTooLargeLog does nothing. The defaults are true and 524288 characters.
            if (!DesignModeHelper.IsDesignMode)
            {
                _wantCheckClearTooLarge = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["loggingWantClearTooLarge"], true);
                _maximumAllowedCharacterCount = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(ConfigurationManager.AppSettings["loggingMaximumAllowedCharacterCount"], 524288);
            }
        }

        /// <summary>
        /// Resets the visible text, link keys, disk buffer and both counters; the last message per
        /// level in _previousLogMessage is kept.
        /// </summary>
        public void ClearLog()
        {
            Clear();
            _urlMap.Clear();
            _logToWriteToDisk.Length = 0;
            _logToWriteToDisk.Capacity = 0;
            _logToWriteToDisk = null;
            _logToWriteToDisk = new StringBuilder();
            ErrorCount = 0;
            WarningCount = 0;
        }

        /// <summary>
        /// Messages below this level are still counted, forwarded to LogCentral and buffered for
        /// disk, but are not displayed.
        /// </summary>
        public LogLevel MinimumLogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// When true, each message gets a newline appended, so successive messages start on
        /// separate lines.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoBreak { get; set; } = true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int WarningCount { get; set; }

        private bool _wantWriteLogToDisk = false;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool WantWriteLogToDisk
        {
            get { return _wantWriteLogToDisk; }
            // Turning collection off discards everything buffered so far; turning it on only
            // collects messages logged from then on.
            set
            {
                _wantWriteLogToDisk = value;

                if (!value && _logToWriteToDisk != null)
                {
                    _logToWriteToDisk.Length = 0;
                    _logToWriteToDisk.Capacity = 0;
                    _logToWriteToDisk = null;
                    _logToWriteToDisk = new StringBuilder();
                }
            }
        }

        /// <summary>
        /// Both are set once in the constructor from the application settings.
        /// </summary>
        private readonly bool _wantCheckClearTooLarge;
        private readonly int _maximumAllowedCharacterCount;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ErrorCount { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasErrors => ErrorCount > 0;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasWarnings => WarningCount > 0;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasErrorsOrWarnings => HasErrors || HasWarnings;

        public event LinkClickedExHandler LinkClickedEx;

        /// <summary>
        /// Static, so a handler added here is raised for link clicks in every instance.
        /// </summary>
        public static event LinkClickedExHandler GlobalLinkClickedEx;

        private const uint WM_USER = 0x0400;
        /// <summary>
        /// WM_USER + 91 gives 0x045B.
        /// </summary>
        private const uint EM_AUTOURLDETECT = WM_USER + 91;

        /// <summary>
        /// Write-only. Reading Handle to send the message creates the window handle if it does not
        /// exist yet.
        /// </summary>
        public bool AutoUrlDetect
        {
            set
            {
                SendMessage(Handle, EM_AUTOURLDETECT, value ? 1 : 0, 0);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// Holds the raw text of the last message per level, stored before AutoBreak adds its
        /// newline and regardless of MinimumLogLevel.
        /// </summary>
        private readonly Dictionary<LogLevel, string> _previousLogMessage = new Dictionary<LogLevel, string>();

        protected override void OnLinkClicked(LinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);

            if (LinkClickedEx != null || GlobalLinkClickedEx != null)
            {
                string url;
                string invokeOnProcessName;

                // The link text is split at its last '#': the part before it is the url, and the
                // part after it is looked up in _urlMap. E.g. 'Details#123' gives url 'Details'
                // and the URL stored under '123', or null if that key is absent.
                int pos = e.LinkText.LastIndexOf('#');

                // A '#' at the very start or end, or no '#' at all, is not a split point; then the
                // whole link text serves as both values.
                if (pos > 0 && pos < e.LinkText.Length - 1)
                {
                    url = e.LinkText.Substring(0, pos);
                    invokeOnProcessName = _urlMap[e.LinkText.Substring(pos + 1)] as string;
                }
                else
                {
                    url = invokeOnProcessName = e.LinkText;
                }

                // The last mouse position over the control, in client coordinates, is passed to
                // both events.
                var mouseLocation = _mouseLocation;
                LinkClickedEx?.Invoke(this, new LinkClickedExEventArgs(e, url, invokeOnProcessName, mouseLocation));
                GlobalLinkClickedEx?.Invoke(this, new LinkClickedExEventArgs(e, url, invokeOnProcessName, mouseLocation));
            }
        }

        /// <summary>
        /// OnHandleCreated runs again whenever the handle is recreated; this flag limits init to
        /// the first time.
        /// </summary>
        private bool _wasInitialized;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            init();
        }

        private void init()
        {
            if (!_wasInitialized)
            {
                _wasInitialized = true;
                // Turns off the control's own URL detection, so plain URLs in logged text do not
                // become links by themselves.
                AutoUrlDetect = false;
            }
        }

        /// <summary>
        /// The overloads without a level use LogLevel.Info, and this includes LogError and
        /// LogWarning.
        /// </summary>
        public void Log(string text)
        {
            this.Log(LogLevel.Info, text);
        }

        public void Log(LogLevel level, string text)
        {
            doLog(LogType.Normal, level, text);
        }

        public void LogError(string text)
        {
            this.LogError(LogLevel.Info, text);
        }

        public void LogError(LogLevel level, string text)
        {
            doLog(LogType.Error, level, text);
        }

        public void LogWarning(string text)
        {
            this.LogWarning(LogLevel.Info, text);
        }

        public void LogColored(string text, Color color)
        {
            LogColored(LogLevel.Info, text, color);
        }

        public void LogWarning(LogLevel level, string text)
        {
            doLog(LogType.Warning, level, text);
        }


        public void LogColored(LogLevel level, string text, Color color)
        {
            doLog(LogType.Colored, level, text, color);
        }

        private StringBuilder _logToWriteToDisk = new StringBuilder();
        private readonly object _logToWriteToDiskLock = new object();

        public event EventHandler<NeedWriteLogToDiskEventArgs> NeedWriteLogToDisk;

        public void WriteLogToFile()
        {
            // When collecting, these two lines enter the buffer before it is read, so the written
            // text ends with the status message. Str_Finished is logged afterwards and is not
            // included.
            Log(string.Empty);
            Log(Resources.Str_WritingLogFileToDisk);
            // Handlers get the whole buffer as one string; the buffer is not cleared afterwards.
            NeedWriteLogToDisk?.Invoke(this, new NeedWriteLogToDiskEventArgs(_logToWriteToDisk.ToString()));
            Log(Resources.Str_Finished);
        }

        /// <summary>
        /// Returns an empty string when nothing has been logged at that level.
        /// </summary>
        public string GetPrevLogMessage(LogLevel level = LogLevel.Info)
        {
            return _previousLogMessage.TryGetValue(level, out var msg) ? msg : string.Empty;
        }

        /// <summary>
        /// A default color arrives as Color.Empty, which setSelectionColor treats like no explicit
        /// color.
        /// </summary>
        private void doLog(LogType type, LogLevel level, string text, Color color = default(Color))
        {
            _previousLogMessage[level] = text;

            // The counters rise for every error and warning, even those below MinimumLogLevel.
            switch (type)
            {
                case LogType.Error:
                    ErrorCount++;
                    break;
                case LogType.Warning:
                    WarningCount++;
                    break;
            }

            var item = new LogItem
            {
                TimeStamp = DateTime.Now,
                Level = level,
                Type = type,
                Text = text,
                ExplicitTextColor = color,
            };

            if (AutoBreak)
            {
                item.Text += Environment.NewLine;
            }

            doLog(item);
        }

        /// <summary>
        /// Warnings and all other types go to LogInfo; only errors use LogError.
        /// </summary>
        private void doLog(LogItem item)
        {
            switch (item.Type)
            {
                case LogType.Error:
                    LogCentral.Current.LogError(item.Text);
                    break;
                case LogType.Warning:
                    LogCentral.Current.LogInfo(item.Text);
                    break;
                default:
                    LogCentral.Current.LogInfo(item.Text);
                    break;
            }


            // Disk collection happens before the level check, so the buffer also holds messages
            // that are not displayed.
            doCollectForWriteToDisk(item);

            if (item.Level >= MinimumLogLevel)
            {
                // The prefix goes in front of the whole text, so when there are links it ends up
                // in the first fragment.
                string logText =
                    (item.Type == LogType.Error ? (ErrorPrefix + " - ") :
                        ((item.Type == LogType.Warning ? (WarningPrefix + " - ") : string.Empty)))
                    + item.Text;

                // Matches anchors such as <a href="x.htm">Details</a>, ignoring case. Group 1 is
                // the href value and group 2 the link text, which cannot contain '<'.
                var regex = new Regex(@"<a\s+href\s*=\s*""([^""]*)""[^\>]*>([^<]*)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                var matches = regex.Matches(logText);
                if (matches.Count <= 0)
                {
                    var clonedItem = item.Clone() as LogItem;
                    if (clonedItem != null)
                    {
                        clonedItem.Text = logText;

                        var logItems = new List<LogItem> {clonedItem};
                        doLogFragments(logItems);
                    }
                }
                else
                {
                    var logItems = new List<LogItem>();
                    int restartAt = 0;

                    // Example: 'See <a href="x.htm">Details</a> now' gives a plain 'See ', a link
                    // 'Details' to 'x.htm', and a plain ' now'. Plain fragments keep the item's
                    // type, so all fragments of an error show in red.
                    foreach (Match m in matches)
                    {
                        // Both groups always take part in a match, even when empty, so ms[1] and
                        // ms[2] are always the href and the text.
                        var ms = getEffectiveMatchGroups(m);

                        string url = ms[1].Value;
                        string text = ms[2].Value;

                        // Text before an anchor is added only when it is not empty; an anchor at
                        // index 0 produces no leading fragment.
                        if (restartAt < m.Index)
                        {
                            var clonedItem = item.Clone() as LogItem;

                            if (clonedItem != null)
                            {
                                clonedItem.Text = logText.Substring(restartAt, m.Index - restartAt);
                                logItems.Add(clonedItem);
                            }
                        }

                        var linkItem = item.Clone() as LogItem;
                        if (linkItem != null)
                        {
                            linkItem.Text = text;
                            linkItem.Url = url;
                            linkItem.Type = LogType.HyperLink;
                            logItems.Add(linkItem);
                        }

                        restartAt = m.Index + m.Length;
                    }

                    // Any text after the last anchor, such as AutoBreak's newline, becomes the
                    // final fragment.
                    if (restartAt <= logText.Length - 1)
                    {
                        var clonedItem = item.Clone() as LogItem;

                        if (clonedItem != null)
                        {
                            clonedItem.Text = logText.Substring(restartAt);
                            logItems.Add(clonedItem);
                        }
                    }

                    doLogFragments(logItems);
                }
            }
        }

        private void doCollectForWriteToDisk(LogItem item)
        {
            if (_wantWriteLogToDisk)
            {
                string txt = $"[{item.TimeStamp}] " +
                             (item.Type == LogType.Error ? (ErrorPrefix + " - ") :
                                 ((item.Type == LogType.Warning ? (WarningPrefix + " - ") : string.Empty)));

                txt += item.Text;

                lock (_logToWriteToDiskLock)
                {
                    try
                    {
                        // Trim drops AutoBreak's newline and any surrounding spaces, and
                        // AppendLine adds a single line end in their place.
                        _logToWriteToDisk.AppendLine(txt.Trim());
                    }
                    catch (OutOfMemoryException)
                    {
                        // On running out of memory, the whole buffer is dropped and the garbage
                        // collector is forced. A fresh buffer then starts with a notice giving the
                        // former length in characters, and the line being added is lost.
                        int formerLength = _logToWriteToDisk.Length;
                        _logToWriteToDisk = null;
                        GCHelper.FullCollect(true);

                        _logToWriteToDisk = new StringBuilder();
                        GCHelper.FullCollect(true);

                        _logToWriteToDisk.AppendLine(string.Format(Resources.ProtocolCleared, formerLength));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the groups that matched; a null or unsuccessful match yields an empty list.
        /// </summary>
        private static List<Group> getEffectiveMatchGroups(Match match)
        {
            var matchGroups = new List<Group>();
            if (match != null && match.Success)
            {
                matchGroups.AddRange(
                    from Group @group in match.Groups where @group.Success select @group);
            }

            return matchGroups;
        }




        private static readonly string ErrorPrefix = Resources.SR_LoggingErrorPrefix;
        private static readonly string WarningPrefix = Resources.SR_LoggingWarningPrefix;

        private Point _mouseLocation;

        /// <summary>
        /// One message or fragment. Cloning copies all six fields, so fragments keep the timestamp,
        /// level, type and color.
        /// </summary>
        private class LogItem : ICloneable
        {
            public DateTime TimeStamp = DateTime.Now;
            public LogLevel Level = LogLevel.Debug;
            public LogType Type = LogType.Normal;
            public string Text;
            public Color ExplicitTextColor;
            public string Url;


            public object Clone()
            {
                return new LogItem()
                {
                    TimeStamp = this.TimeStamp,
                    Level = this.Level,
                    Type = this.Type,
                    Text = this.Text,
                    Url = this.Url,
                    ExplicitTextColor = this.ExplicitTextColor,
                };
            }
        }

        /// <summary>
        /// Maps each random key given to an inserted link to its real URL; entries stay until
        /// ClearLog.
        /// </summary>
        private readonly Hashtable _urlMap = new Hashtable();


        private enum LogType { Normal, Error, Warning, HyperLink, Colored, }

        /// <summary>
        /// All fragments of one message are appended inside a single delegate passed to
        /// SyncOrAsyncInvoke with AsyncMode.SendAsync, followed by one scroll to the end.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private void doLogFragments(IEnumerable<LogItem> logItems)
        {
            this.SyncOrAsyncInvoke(AsyncMode.SendAsync, new Action(() =>
            {
                foreach (LogItem li in logItems)
                {
                    if (li.Type == LogType.HyperLink)
                    {
                        string linkText = li.Text;
                        // A link with empty text shows its URL instead.
                        if (string.IsNullOrEmpty(linkText))
                        {
                            linkText = li.Url;
                        }

                        // The key is the absolute value of a fresh Guid's hash code written as
                        // invariant digits, e.g. '123456789'; OnLinkClicked maps it back to the
                        // URL.
                        string pseudoUrl = Math.Abs(Guid.NewGuid().GetHashCode()).ToString(CultureInfo.InvariantCulture);
                        _urlMap[pseudoUrl] = li.Url;

                        int pos = TextLength;
                        // InsertLink receives the key, not the real URL.
                        InsertLink(linkText, pseudoUrl, pos);

                        checkClearTooLargeLog();
                    }
                    else
                    {
                        {
                            // An empty selection at the end followed by setting SelectedText
                            // appends the fragment with the chosen color, without rewriting Text
                            // or Rtf.
                            int pos = TextLength;

                            //
                            // append text avoiding direct access on this.Text or this.Rtf
                            //
                            Select(pos, pos);
                            setSelectionColor(li);

                            SelectedText = li.Text; // Enough to add at end of current selection.

                            // The check runs after each fragment, so the box can be cleared
                            // between fragments of one message. The clearing notice then goes
                            // through Log again.
                            checkClearTooLargeLog();
                        }
                    }

                }//foreach li
                scrollIt();
            }));
        }

        /// <summary>
        /// Colors are read from the current skin on every use, so a skin change applies to text
        /// added afterwards.
        /// </summary>
        private Color _colorForNormalText => ProducerSkinManager.Instance.CurrentSkin.DialogElementAppearanceInfos.DialogElementTextColor;
        private Color _colorForLinks => ProducerSkinManager.Instance.CurrentSkin.DialogElementAppearanceInfos.LinkColor;

        /// <summary>
        /// Errors show in red and warnings in dark orange. Links use the skin's link color and an
        /// underline. Colored uses its explicit color unless that color is empty or transparent.
        /// </summary>
        private void setSelectionColor(LogItem item)
        {
            switch (item.Type)
            {
                case LogType.Error:
                    SelectionColor = Color.Red;
                    break;
                case LogType.Warning:
                    SelectionColor = Color.DarkOrange;
                    break;
                case LogType.HyperLink:
                    SelectionColor = _colorForLinks;
                    SelectionFont = new Font(Font, FontStyle.Underline);
                    break;
                case LogType.Colored:
                    if (item.ExplicitTextColor == Color.Empty || item.ExplicitTextColor == Color.Transparent)
                    {
                        SelectionColor = _colorForNormalText;
                    }
                    else
                    {
                        SelectionColor = item.ExplicitTextColor;
                    }
                    break;
                default:
                    SelectionColor = _colorForNormalText;
                    break;
            }
        }



        /// <summary>
        /// The size check and focus happen only while the form is in front; moving the caret to the
        /// end and scrolling happen every time.
        /// </summary>
        private void scrollIt()
        {
            HideSelection = false;

            if (canDoFocusThings)
            {
                checkClearTooLargeLog();

                if (GainFocus)
                {
                    Focus();
                }
            }

            Select(TextLength, 0);
            ScrollToCaret();
        }

        /// <summary>
        /// True only when the control is visible and its form is focused or is the active form.
        /// </summary>
        private bool canDoFocusThings
        {
            get
            {
                if (Visible)
                {
                    Form fom = FindForm();
                    return fom != null && (fom.Focused || Form.ActiveForm == fom);
                }

                return false;
            }
        }

        protected override Padding DefaultMargin => new Padding(0, 0, 0, 0);

        /// <summary>
        /// With the default limit, the box is cleared once it reaches 524288 characters. Only the
        /// visible text is cleared; _urlMap, the counters and the disk buffer stay.
        /// </summary>
        private void checkClearTooLargeLog()
        {
            if (_wantCheckClearTooLarge)
            {
                if (TextLength >= _maximumAllowedCharacterCount)
                {
                    Clear();
                    GCHelper.FullCollect(true);
                    Log(Resources.LoggingRichEditControl_ClearedTooLarge);
                }
            }
        }

        /// <summary>
        /// There is no initializer, so this starts false; the DefaultValue attribute only affects
        /// the designer.
        /// </summary>
        [DefaultValue(true)]
        public bool GainFocus { get; set; }

        /// <summary>
        /// Keeps the latest pointer position for the link click events.
        /// </summary>
        private void loggingRichEditControlMouseMove(object sender, MouseEventArgs e)
        {
            _mouseLocation = e.Location;
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes the box read-only and hooks MouseMove to track the pointer.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ReadOnly = true;
            this.MouseMove += new MouseEventHandler(this.loggingRichEditControlMouseMove);
            this.ResumeLayout(false);
        }
    }
}
