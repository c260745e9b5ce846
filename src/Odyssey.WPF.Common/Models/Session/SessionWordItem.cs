using Odyssey.WPF.Common.Models.Content.Common;
using Odyssey.WPF.Common.Models.Content.Word;

namespace Odyssey.WPF.Common.Models.Session;

public class SessionWordItem
{
    /// <summary>
    /// Content must be assigned before AssignedExamType is read, or that property throws on the
    /// null-forgiven default.
    /// </summary>
    public WordItem      Content    { get; set; } = null!;
    public WordStatus    Status     { get; set; } = null!;
    public bool          IsNew      { get; set; }

    // 시험 유형 배분 (신규/복습 모두 해당)
    public ExamType AssignedExamType =>
        IsNew && !string.IsNullOrEmpty(Content.EtymologySplit)
            ? ExamType.어원빈칸
            : ExamType.영어쓰기;

    // Step 2 채점 결과 (신규/복습 모두 사용)
    public int?   ScoreStep2        { get; set; }   // 0~100 (0/50/100)
    public string? StudentAnswerStep2 { get; set; }
    public int?   ScoreFirstRound   { get; set; }   // 단어별 first-try (0/50/100)

    // Step 2 전용 projections
    public bool? IsCorrectStep2 => ScoreStep2.HasValue ? ScoreStep2.Value == 100 : null;
    /// <summary>
    /// 100 or more is ○, 60 to 99 is △, and below 60 is ✗, e.g. 50 gives ✗.
    /// </summary>
    public string ScoreMark => ScoreStep2 switch
    {
        null   => "",
        >= 100 => "○",
        >= 60  => "△",
        _      => "✗"
    };

    // 이번 세션 표시 전용 (ExamNo: 1,2,3... / TypeBadge: "신규"/"복습")
    public int    ExamNo    { get; set; }
    public string TypeBadge => IsNew ? "신규" : "복습";

    // 배정 완료 후 채움
    public double? PointPerQuestion { get; set; }
    /// <summary>
    /// Scales by points per question, e.g. 15 points at score 50 shows 7.5; shows "-" until both
    /// values exist.
    /// </summary>
    public string ScoreDisplay =>
        (PointPerQuestion, ScoreStep2) is (double p, int s) ? (p * s / 100.0).ToString("0.#") : "-";
    /// <summary>
    /// Null, empty and whitespace answers show as (무응답).
    /// </summary>
    public string StudentAnswerDisplay =>
        string.IsNullOrWhiteSpace(StudentAnswerStep2) ? "(무응답)" : StudentAnswerStep2!;
}
