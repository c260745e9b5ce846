namespace Odyssey.WPF.Common.Constants.Learning
{
    /// <summary>
    /// 단어 학습 흐름 상수 (Odyssey)
    /// </summary>
    public static class WordLearningConstants
    {
        // ── 1.1 4지선다 ──
        public const int Step1_1ReadCount = 2;         // 듣기 횟수
        public const int Step1_2WriteCount = 3;        // 쓰기 횟수
        public const int Step1_3RecallCount = 2;       // 빈칸 횟수

        // ── 복습 주기 ──
        public const int ReviewStudyDay_Level0to1 = 2;
        public const int ReviewStudyDay_Level1to2 = 4;
        public const int ReviewStudyDay_Level2to3 = 7;
        public const int ReviewStudyDay_Level3to4 = 14;

        // ── 힌트 단계 ──
        public const int HintStage_Partial = 1;        // 앞부분 자동 노출
        public const int HintStage_Full = 2;           // 전체 마스킹

        // ── STEP1.1 4지선다 ──
        public const int Step1_1MaxRecordSec = 5;             // 슬롯당 녹음 최대 5초
        /// <summary>
        /// Recording ends early once 400 ms pass after the last sound above Step1_1MinRms, rather
        /// than always running the full 5 seconds.
        /// </summary>
        public const int Step1_1SilenceMs = 400;             // 마지막 비무음 이후 정지 시 조기 확정
        public const float Step1_1MinRms = 0.01f;           // 무음 판정 RMS 임계치
        public const int Step1_1MaxSilentRetries = 4;        // 슬롯당 최대 무음 재초기화 횟수
        public const int Step1_1MergeMs = 500;              // 두 발음 간격 이 시간 이내면 병합 → 슬롯 1칸
        /// <summary>
        /// Utterances under 500 ms apart fill one slot, and such a merged slot then waits 1300 ms
        /// for the answer.
        /// </summary>
        public const int Step1_1MergedDwellMs = 1300;        // 병합된 발음: 정답 대기 시간 1.3s

        // ── ExamPage 타임아웃 ──
        public const int ExamTimeLimitSec = 15;              // 일반 학생 타임아웃
        /// <summary>
        /// Ten minutes (600 s) acts as effectively unlimited when the timer is hidden, while still
        /// keeping a finite limit.
        /// </summary>
        public const int ExamTimeLimitHiddenSec = 600;         // 초시계 숨김 모드 — 무한대 대신 사실상 무제한

        // ── 통과·미달 피드백 유지 시간 ──
        public const int ExamFeedbackMs = 500;                 // 정오답 피드백 유지
    }
}
