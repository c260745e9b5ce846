/*
 * Holds one reading word result row with its number, score, check or cross mark, the word and its
 * meaning, the student's input, and correctness.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ReadingWordResultRow
{
    public int    Number       { get; set; }
    public int    Score        { get; set; }
    public string Mark         { get; set; } = "";   // "✓" / "✗"
    public string Word         { get; set; } = "";
    public string Meaning      { get; set; } = "";
    public string StudentInput { get; set; } = "";
    public bool   IsCorrect    { get; set; }
}
