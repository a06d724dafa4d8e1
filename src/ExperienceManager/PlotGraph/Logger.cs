using System;
using System.IO;

namespace PlotGraph
{
    /// <summary>Writes the plot log of the current run</summary>
    public static class Logger
    {
        internal static string path;

        public static void WritePlot(string text)
        {
            // Nothing is written until a path is set. Each call appends one line and creates the
            // file if it is missing.
            if (path != null) File.AppendAllText(path, text + Environment.NewLine);
        }
    }
}
