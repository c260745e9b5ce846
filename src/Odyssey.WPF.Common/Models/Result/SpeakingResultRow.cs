namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one spoken sentence's result: its English and Korean text, the recognized speech, match
/// rate, correctness, and mastery before and after.
/// </summary>
public class SpeakingResultRow
{
    public int    Number          { get; set; }
    public string Mark            { get; set; } = "";
    public string SentenceEn      { get; set; } = "";
    public string SentenceKo      { get; set; } = "";
    public string RecognizedText  { get; set; } = "";
    public int    MatchRate       { get; set; }
    public bool   IsCorrect       { get; set; }
    public int    MasteryBefore   { get; set; }
    public int    MasteryAfter    { get; set; }

    /// <summary>
    /// Shows an arrow only when mastery changed, so 1 and 2 give "1 → 2" while 2 and 2 give "2".
    /// </summary>
    public string MasteryDisplay =>
        MasteryBefore != MasteryAfter ? $"{MasteryBefore} → {MasteryAfter}" : $"{MasteryAfter}";
}
