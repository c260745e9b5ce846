namespace Odyssey.WPF.Common.Models.Session;

/// <summary>
/// Per-word state for one student; several ints act as flags or small codes, not bools.
/// </summary>
public class WordStatus
{
    public int  StatusId            { get; set; }   // word_status.status_id PK
    public int  StudentId           { get; set; }
    public int  WordId              { get; set; }
    public int  MasteryLevel        { get; set; }
    /// <summary>
    /// All the date fields are nullable and stay null until set.
    /// </summary>
    public DateTime? NextReviewDate { get; set; }
    public int  WrongCount          { get; set; }
    public int  CorrectStreak       { get; set; }
    public DateTime? FirstSeenDate  { get; set; }
    public DateTime? LastSeenDate   { get; set; }
    public int? TestMastery         { get; set; }  // NULL = 미완료, 0 = 모르겠음, 1 = 압니다
    public int FinalExposed         { get; set; }  // 완료 회차 (0 = 미완료, 1~99 = 회차, 100 = 영구)
    public int TotalExposedCount    { get; set; }  // 누적 본 횟수 (모든 회차 합산)
    public int InErrorPool          { get; set; }  // 0/1
    public int ErrorWeight          { get; set; }  // 기본 100, 최대 400
}
