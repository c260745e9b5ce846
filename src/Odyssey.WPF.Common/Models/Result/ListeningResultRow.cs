/*
 * Holds one listening answer row for display: number, mark, direction, correct and student
 * answers, and correctness.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ListeningResultRow
{
    public int    Number        { get; set; }
    public string Mark          { get; set; } = "";
    public string Direction     { get; set; } = "";
    public string CorrectAnswer { get; set; } = "";
    public string StudentAnswer { get; set; } = "";
    public bool   IsCorrect     { get; set; }
}
