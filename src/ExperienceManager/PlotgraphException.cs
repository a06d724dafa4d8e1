/*
 * Prefixes its message as a plot graph definition problem; Program's handler prints only that
 * message.
 */
using System;

namespace ExperienceManager
{
    public class PlotgraphException : Exception
    {
        public PlotgraphException(string msg) : base("Plotgraph definition problem: " + msg) { }
    }
}
