/*
 * Holds one chunk's words, its label, and whether that chunk is correct.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ResultChunkCell
{
    public string Words     { get; set; } = "";
    public string Label     { get; set; } = "";
    public bool   IsCorrect { get; set; }
}
