/*
 * Holds one word-test result row and turns its raw fields into display strings; CompletedAt stays
 * text and is parsed again on each read of the time properties.
 */
using System;

namespace Odyssey.WPF.Common.Models.Result;

public class WordResultSummary
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; } = string.Empty;
    /// <summary>
    /// SessionTypeDisplay maps daily, prep and exam to labels and passes any other value through
    /// unchanged.
    /// </summary>
    public string SessionType { get; set; } = string.Empty;
    public int Level { get; set; }
    public int UnitNo { get; set; }
    public int TotalCount { get; set; }
    public int CorrectCount { get; set; }
    /// <summary>
    /// ScoreFirst and ScoreFinal feed ScoreFullDisplay, which shows both only when they differ.
    /// </summary>
    public int ScoreFinal { get; set; }
    public int ScoreFirst { get; set; }
    public string CompletedAt { get; set; } = string.Empty;
    /// <summary>
    /// Starts at 1, and only 2 or more adds a round suffix, e.g. 3 gives (3회차).
    /// </summary>
    public int Inning { get; set; } = 1;

    public string InningDisplay => Inning >= 2 ? $"({Inning}회차)" : string.Empty;
    /// <summary>
    /// If parsing fails, the raw CompletedAt text is shown as is.
    /// </summary>
    public string CompletedAtDisplay => DateTime.TryParse(CompletedAt, out var dt)
        ? dt.ToString("MM/dd HH:mm") : CompletedAt;

    /// <summary>
    /// session_type 한글 표시
    /// </summary>
    public string SessionTypeDisplay => SessionType switch
    {
        "daily" => "일반",
        "prep" => "시험준비",
        "exam" => "급수시험",
        _ => SessionType
    };

    /// <summary>
    /// 최종 점수 표시
    /// </summary>
    public string ScoreDisplay => $"{ScoreFinal}점";

    /// <summary>
    /// 총 개수/정답 표시
    /// </summary>
    public string CountDisplay => $"{CorrectCount}/{TotalCount}";

    /// <summary>
    /// 1차2차 점수 표시 (예: 87점 → 93점)
    /// </summary>
    public string ScoreFullDisplay => ScoreFirst != ScoreFinal
        ? $"{ScoreFirst}점 → {ScoreFinal}점"
        : $"{ScoreFinal}점";

    /// <summary>
    /// 급수 표시
    /// </summary>
    public string LevelDisplay => $"{Level}급";

    /// <summary>
    /// 완료시간 짧은 표시
    /// </summary>
    public string TimeDisplay => DateTime.TryParse(CompletedAt, out var dt)
        ? dt.ToString("HH:mm") : CompletedAt;
}
