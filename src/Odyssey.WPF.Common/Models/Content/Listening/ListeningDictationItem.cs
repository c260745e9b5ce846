namespace Odyssey.WPF.Common.Models.Content.Listening;

/// <summary>
/// 닥테이션 문항 — UI 친화 (DB RowMap 없이 자체 로드).
/// DB Listening_Dictation 의 Sentence 컬럼을 JSON 역직렬화하여 채움.
/// </summary>
public class ListeningDictationItem
{
    // ─── 식별 ─────────────────────────────────────
    public int    SentenceId    { get; set; }
    public int    ListId        { get; set; }
    public int    SentenceNo    { get; set; }

    // ─── 콘텐츠 ─────────────────────────────────────
    public string SentenceEn    { get; set; } = "";   // 원문 (정답)
    public string SentenceKo    { get; set; } = "";   // 한국어 해석
    public string? AudioClipUrl { get; set; }          // TTS 호출용 표시 텍스트
    public string? Speaker      { get; set; }          // TTS Voice (AWS Polly)

    // ─── 토큰 ───────────────────────────────────────
    /// <summary>
    /// Sentence JSON 을 파싱한 결과.
    /// 블랭크 토큰은 AnswerWord 에 정답이 들어 있음.
    /// </summary>
    public List<ListeningToken> Tokens { get; set; } = [];
}

/// <summary>개별 토큰 (고정 텍스트 또는 블랭크).</summary>
public class ListeningToken
{
    /// <summary>
    /// A token is either fixed text or a blank. Only blank tokens are expected to carry AnswerWord.
    /// </summary>
    public string Text       { get; set; } = "";
    /// <summary>
    /// Tokens defaults to an empty list, so an item with no parsed JSON has no blanks.
    /// </summary>
    public bool   IsBlank    { get; set; }
    public string AnswerWord { get; set; } = "";
}
