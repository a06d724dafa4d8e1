/*
 * Declares a source of action strings, read starting from a given position.
 */
namespace PlotGraph
{
    internal interface IActionStream
    {
        string[] Get(int from);
    }
}
