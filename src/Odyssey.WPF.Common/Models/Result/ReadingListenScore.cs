/*
 * Holds a listening score, where only exactly 100 counts as correct.
 */
namespace Odyssey.WPF.Common.Models.Result;

public sealed class ReadingListenScore
{
    public int    Score        { get; set; }
    public bool   IsCorrect    => Score == 100;
    public string StudentInput { get; set; } = "";
}
