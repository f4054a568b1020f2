/*
 * Keeps a rolling text log of recent lines, dropping the oldest when full, and joins them with
 * newlines for display.
 */
using System.Collections.Generic;

namespace TORVAVIA.Battles
{
    public class Log
    {
        private const int MaxLineCount = 64;

        List<string> lines = new List<string>();

        public void AppendLine(string text)
        {
            // The oldest line is dropped once 63 are held, so the log never exceeds 63 lines.
            if (lines.Count >= MaxLineCount - 1) lines.RemoveAt(0);

            lines.Add(text);
        }

        public string GetText()
        {
            return string.Join(System.Environment.NewLine, lines.ToArray());
        }
    }
}
