/*
 * Holds one read-along result row: number, score, English and Korean text, the student's input and
 * a score category string.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ReadingReadAlongResultRow
{
    public int    Number        { get; set; }
    public int    Score         { get; set; }
    public string EngText       { get; set; } = "";
    public string KorText       { get; set; } = "";
    public string StudentInput  { get; set; } = "";
    public string ScoreCategory { get; set; } = "";
}
