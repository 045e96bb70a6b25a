using System.Collections.Generic;

namespace Simple.FileFunctions
{
    /// <summary>
    /// A log level as offered in a list: its level and the text shown for it.
    /// </summary>
    public sealed class LogLevelChoice
    {
        private LogLevelChoice(DiagLevel level, string text)
        {
            Level = level;
            Text = text;
        }

        public DiagLevel Level { get; }

        public string Text { get; }

        /// <summary>Every level a job can log at, from none to verbose.</summary>
        public static readonly IReadOnlyList<LogLevelChoice> All = new[]
        {
            new LogLevelChoice(DiagLevel.None, "None"),
            new LogLevelChoice(DiagLevel.Error, "Errors"),
            new LogLevelChoice(DiagLevel.Warning, "Warnings"),
            new LogLevelChoice(DiagLevel.Info, "Information"),
            new LogLevelChoice(DiagLevel.Verbose, "Verbose"),
        };

        /// <summary>The choice in All for this level; levels beyond the list give the last one.</summary>
        public static LogLevelChoice For(DiagLevel level)
        {
            foreach (var choice in All)
                if (choice.Level == level) return choice;
            return level > DiagLevel.Verbose ? All[All.Count - 1] : All[0];
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
