namespace Odyssey.WPF.Common.Models.Domain
{
    /// <summary>
    /// 학원 일정별 학습 가능 상태
    /// </summary>
    public enum StudyAvailability
    {
        /// <summary>보이지 않음</summary>
        Invisible,
        /// <summary>휴식</summary>
        RestDay,
        /// <summary>평상시 — 학습 가능</summary>
        Available,
        /// <summary>합격 — 학습 가능 (🟢)</summary>
        ScoreGreen,
        /// <summary>통과 — 학습 가능 (🟡)</summary>
        ScoreYellow,
        /// <summary>미달 — 학습 불가</summary>
        ScoreRed,
        /// <summary>데이터 이상 — 학습 불가</summary>
        ScoreError,

    }
}
