/*
 * Holds one finished study result for a live list and turns its raw fields into display strings.
 * Module selects both the Korean module label and the session description, and a WRITING result
 * also changes how its scores are shown.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class LiveResultItem
{
    public long   ResultId      { get; set; }
    public int    StudentId     { get; set; }
    public string StudentName   { get; set; } = string.Empty;
    public string Module        { get; set; } = string.Empty;
    public int    Level         { get; set; }
    public int    UnitNo        { get; set; }
    public string UnitName      { get; set; } = string.Empty;
    public string SessionType   { get; set; } = string.Empty;
    public int    TotalCount    { get; set; }
    public int    CorrectCount  { get; set; }
    public int    ScoreFirst    { get; set; }
    public int    ScoreFinal    { get; set; }
    public string CompletedAt   { get; set; } = string.Empty;
    public string? ClassName    { get; set; } = string.Empty;
    public int?   ClassId       { get; set; }

    /// <summary>
    /// Shows only hour and minute when CompletedAt parses as a date, so a value parsed at 14:05
    /// gives "14:05"; an unparseable value is shown unchanged.
    /// </summary>
    public string TimeDisplay =>
        DateTime.TryParse(CompletedAt, out var dt) ? dt.ToString("HH:mm") : CompletedAt;

    /// <summary>
    /// Any module code not matched here falls back to the raw Module text.
    /// </summary>
    public string ModuleDisplay => Module switch
    {
        "WORD"     => "단어",
        "GRAMMAR"  => "문법",
        "SYNTAX"   => "구문",
        "READING"  => "리딩",
        "SPEAKING" => "말하기",
        "WRITING"  => "영작",
        "LISTENING" => "듣기",
        _          => Module,
    };

    /// <summary>
    /// WORD maps its daily, prep and exam session codes to labels; the other known modules show
    /// their unit name or unit number; anything else shows the raw SessionType.
    /// </summary>
    public string SessionTypeDisplay => Module switch
    {
        "WORD"     => SessionType switch { "daily" => "일반", "prep" => "시험준비", "exam" => "급수시험", _ => SessionType },
        "GRAMMAR"  => "문법 " + UnitName,
        "SYNTAX"   => "구문 " + UnitName,
        "READING"  => "리딩 " + UnitName,
        "SPEAKING" => $"말하기 Unit {UnitNo}",
        "WRITING"  => $"영작 Unit {UnitNo}",
        "LISTENING" => $"듣기 Unit {UnitNo}",
        _          => SessionType,
    };

    public string LevelDisplay => $"{Level}급";

    /// <summary>
    /// A null, empty or blank class name shows the Korean label for unassigned.
    /// </summary>
    public string ClassNameDisplay =>
        string.IsNullOrWhiteSpace(ClassName) ? "미배정" : ClassName!;

    public string ScoreFullDisplay
    {
        get
        {
            // WRITING scores are shown after integer division by 5, so a first score of 83 and a
            // final score of 100 give "16점 → 20점"; the arrow appears only when the two values
            // still differ after division.
            if (Module == "WRITING")
            {
                var final20 = ScoreFinal  / 5;
                var first20 = ScoreFirst / 5;
                return first20 != final20 ? $"{first20}점 → {final20}점" : $"{final20}점";
            }
            return ScoreFirst != ScoreFinal ? $"{ScoreFirst}점 → {ScoreFinal}점" : $"{ScoreFinal}점";
        }
    }
}
