using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Log;

namespace Odyssey.WPF.Common.Models.Session;

public class WordSession
{
    /// <summary>
    /// Null-forgiven default, so it must be assigned before use.
    /// </summary>
    public WordUserLoc UserLoc { get; set; } = null!;

    // 단어 보기로 다시 학습하는 세션 여부
    // IsRestudy = true이면 LastReviewDate 갱신 안 함
    public bool IsRestudy { get; set; }

    // 이번 세션에서 출제할 단어 (Step2 기준)
    public List<SessionWordItem> NewWords    { get; set; } = new();
    public List<SessionWordItem> ReviewWords { get; set; } = new();
    public List<SessionWordItem> ExamQueue   { get; set; } = new();

    // 이번 Step2 회차 오답 단어 (다음 회차 출제 대상)
    public List<SessionWordItem> WrongWords  { get; set; } = new();

    // 현재 회차 번호 (1~4)
    public int ExamRound { get; set; } = 1;

    // Step별 Log
    public List<WordLogEntry> Logs { get; } = new();

    // 세션 유형
    public string SessionType { get; set; } = "daily";
    public int Pace { get; set; } = 1;

    // 현재 진도 단원 번호 (N22 화면 표시용)
    public int CurrentUnitNo { get; set; } = 0;

    // 저장된 결과 ID (N22 → N21 강제 학습 전달용)
    public long ResultId { get; set; }

    // 파생 프로퍼티
    public int NewWordCount => NewWords.Count;

    /// <summary>
    /// A first-round score of 60 or more counts as correct; null scores never count.
    /// </summary>
    public int Step2NewCorrectCount =>
        NewWords.Count(w => w.ScoreFirstRound >= 60);

    /// <summary>
    /// Each new word is worth an equal share, e.g. 8 words give 12.5 points each, or 0 when there
    /// are none.
    /// </summary>
    public double PointPerQuestion =>
        NewWordCount > 0 ? 100.0 / NewWordCount : 0;

    /// <summary>Round 1 채점 결과(ScoreFirstRound) 기반 점수</summary>
    public int ScoreFirst => CalcScore(w => w.ScoreFirstRound);

    /// <summary>현재 회차 채점 결과(ScoreStep2) 기반 점수</summary>
    public int ScoreCurrent => CalcScore(w => w.ScoreStep2);

    /// <summary>Round 1 이거나 현재 점수가 최고 점수보다 높으면 최고 점수를 갱신.</summary>
    public void CommitRoundScore()
    {
        // Round 1 always overwrites the best score, even when it is lower than the stored one.
        var current = ScoreCurrent;
        if (ExamRound == 1 || current > _scoreBest)
        {
            _scoreBest = current;
            // The correct count is taken from the same round as the best score, with the same 60
            // threshold.
            _correctCountBest = NewWords.Count(w => w.ScoreStep2 >= 60);
        }
    }

    /// <summary>지금까지의 최고 회차 점수.</summary>
    public int ScoreFinal => _scoreBest;

    /// <summary>
    /// Stays 0 until CommitRoundScore runs.
    /// </summary>
    public int FinalNewCorrectCount => _correctCountBest;

    private int _scoreBest;
    private int _correctCountBest;

    private int CalcScore(Func<SessionWordItem, int?> selector)
    {
        if (NewWordCount == 0) return 0;
        // Rounded once after summing, e.g. three words scoring 50, 50 and 100 total 66.67 and
        // report 67.
        return (int)Math.Round(NewWords.Sum(w => PointPerQuestion * ((selector(w) ?? 0) / 100.0)));
    }
}
