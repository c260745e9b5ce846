namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// 재측정 시 기존 측정 확정 레벨·이름을 prefill하기 위한 조회 모델.
/// 라이브(JS) DB의 prefillByCode 패리티 + v1.0.1 ACaseDialog_Load prefill 패턴.
/// 콜드 001-2와 SC_TES_LVL_SUBMISSION의 컬럼명이 달라 ConfirmedLevel로 통일.
/// </summary>
public class LevelTestSubmissionForPrefill
{
    public string StudentName         { get; set; } = string.Empty;
    /// <summary>
    /// All three levels default to 0 when unset, and the name defaults to empty.
    /// </summary>
    public int    WordConfirmedLevel    { get; set; }
    public int    GrammarConfirmedLevel { get; set; }
    public int    ReadingConfirmedLevel { get; set; }
}
