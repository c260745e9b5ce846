using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Odyssey.WPF.Common.Models.Content.Reading;

/// <summary>
/// 문법 설명 단락 (rd_grammar_expl)
/// </summary>
public class ReadingGrammarExpl
{
  /// <summary>설명 단락 순번 (PK, SERIAL)</summary>
  public int GrammarId { get; set; }

  /// <summary>문헌 ID (FK)</summary>
  public int UnitId { get; set; }

  /// <summary>단락 라인 번호</summary>
  public int LineNo { get; set; }

  /// <summary>단락 구분 (GOAL/CRITERIA/RULE/NOTE/SUMMARY)</summary>
  public string LineType { get; set; } = "";

  /// <summary>단락 본문</summary>
  public string Content { get; set; } = "";

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}

/// <summary>
/// 카드별 문제 정의 (rd_grammar_test)
/// </summary>
public class ReadingGrammarTestQuestion
{
  /// <summary>문제 순번 (PK, SERIAL)</summary>
  public int TestId { get; set; }

  /// <summary>카드 ID (FK)</summary>
  public int CardId { get; set; }

  /// <summary>문제 번호</summary>
  public int QueNo { get; set; }

  /// <summary>문제 본문</summary>
  public string QuestionText { get; set; } = "";

  /// <summary>선택지 1</summary>
  public string Option1 { get; set; } = "";

  /// <summary>선택지 2</summary>
  public string Option2 { get; set; } = "";

  /// <summary>정답</summary>
  public int Answer { get; set; }

  /// <summary>상세 해설</summary>
  public string? Explanation { get; set; }

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}

/// <summary>
/// 문법 제시 카드 (rd_grammar_card).
/// 카드별 TTS 오디오 + 단어별 timing + 빈칸 옵션을 JSON 컬럼으로 담는다.
/// </summary>
public class ReadingGrammarCard
{
  /// <summary>카드 순번 (PK, SERIAL)</summary>
  public int CardId { get; set; }

  /// <summary>문헌 ID (FK)</summary>
  public int UnitId { get; set; }

  /// <summary>카드에 표시되는 문장 텍스트</summary>
  public string CardText { get; set; } = "";

  /// <summary>TTS 음성 파일명</summary>
  public string? AudioUrl { get; set; }

  /// <summary>
  /// TTS 단어별 timing raw JSON — <c>[{"idx":0,"start_ms":0,"end_ms":250,"word":"It's"}, ...]</c>.
  /// </summary>
  public string WordTimingJson { get; set; } = "[]";

  /// <summary>word_timing_json 파싱 후 배열 (UI 바인딩용)</summary>
  public ReadingGrammarCardWordTiming[] GetWordTimings()
  {
    // Blank or whitespace-only JSON gives an empty array, so callers never get null and never see
    // a parse error.
    if (string.IsNullOrWhiteSpace(WordTimingJson))
    {
      return Array.Empty<ReadingGrammarCardWordTiming>();
    }

    try
    {
      // A new options object is built on every call, and each call parses the JSON again without
      // caching. The JsonPropertyName attributes on the element type set the key names.
      // Case-insensitive matching also accepts keys such as "START_MS".
      var options = new JsonSerializerOptions
      {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
      };
      // A literal JSON "null" deserializes to null and is turned into an empty array here.
      return JsonSerializer.Deserialize<ReadingGrammarCardWordTiming[]>(WordTimingJson, options) ?? Array.Empty<ReadingGrammarCardWordTiming>();
    }
    catch (JsonException)
    {
      // Malformed timing JSON means no timings at all, so the UI binding does not throw.
      return Array.Empty<ReadingGrammarCardWordTiming>();
    }
  }

  /// <summary>
  /// 빈칸 위치의 단어 index 목록 raw JSON — <c>[0, 5, 6]</c>
  /// (0-based, word_timing_json의 idx 기준).
  /// </summary>
  public string BlankWordIndicesJson { get; set; } = "[]";

  /// <summary>blank_word_indices_json 파싱 후 배열 (UI 바인딩용)</summary>
  public int[] GetBlankWordIndices()
  {
    // Same empty-input rule as GetWordTimings: null or blank text gives an empty array.
    if (string.IsNullOrWhiteSpace(BlankWordIndicesJson))
    {
      return Array.Empty<int>();
    }

    try
    {
      // Default options are used, so elements must be JSON numbers. For example, "[0, 5, 6]" gives
      // {0, 5, 6}, while "[\"5\"]" throws and falls to the empty result.
      return JsonSerializer.Deserialize<int[]>(BlankWordIndicesJson) ?? Array.Empty<int>();
    }
    catch (JsonException)
    {
      return Array.Empty<int>();
    }
  }

  /// <summary>
  /// 빈칸별 선택지 raw JSON — <c>[["It's","Its","Itse"],["place","placed","placing"],...]</c>.
  /// 빈칸 순서는 blank_word_indices_json과 같다.
  /// </summary>
  public string BlankChoicesJson { get; set; } = "[]";

  /// <summary>blank_choices_json 파싱 후 배열 (UI 바인딩용)</summary>
  public string[][] GetBlankChoices()
  {
    // Null or blank text gives an empty jagged array.
    if (string.IsNullOrWhiteSpace(BlankChoicesJson))
    {
      return Array.Empty<string[]>();
    }

    try
    {
      // Each inner array holds the choices for one blank. Blanks are paired with
      // GetBlankWordIndices by position only, and this method does not compare the two lengths.
      return JsonSerializer.Deserialize<string[][]>(BlankChoicesJson) ?? Array.Empty<string[]>();
    }
    catch (JsonException)
    {
      // Malformed JSON gives no blanks rather than a partial result.
      return Array.Empty<string[]>();
    }
  }

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}

/// <summary>
/// rd_grammar_card.word_timing_json 요소 — TTS 단어별 timing 1개.
/// </summary>
public class ReadingGrammarCardWordTiming
{
  /// <summary>단어 인덱스 (0-based)</summary>
  [JsonPropertyName("idx")]
  public int Idx { get; set; }

  /// <summary>단어 시작 시간 (ms)</summary>
  [JsonPropertyName("start_ms")]
  public int StartMs { get; set; }

  /// <summary>단어 종료 시간 (ms)</summary>
  [JsonPropertyName("end_ms")]
  public int EndMs { get; set; }

  /// <summary>단어</summary>
  [JsonPropertyName("word")]
  public string Word { get; set; } = "";
}
