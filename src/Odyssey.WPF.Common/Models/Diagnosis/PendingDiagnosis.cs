/*
 * Carries one pending diagnosis record; wrong answers arrive as a raw JSON string and become
 * WrongItem objects only when WrongItemList is first read.
 */
using System.Text.Json;

namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// 진단 대기 레코드 DTO.
/// </summary>
public class PendingDiagnosis
{
  public long PendingId { get; set; }
  public int StudentId { get; set; }
  public string StudentName { get; set; } = string.Empty;
  public string Module { get; set; } = string.Empty;          // WORD / GRAMMAR / READING / LISTENING / SYNTAX
  public long ResultId { get; set; }
  public long? DiagnosisId { get; set; }
  public string DiagnosisText { get; set; } = string.Empty;
  public string? PrescriptionText { get; set; }
  public string? WrongItems { get; set; }                      // raw JSON 문자열 (List<WrongItem>) → WrongItemList로 역직렬화 가능
  public int Score { get; set; }
  public string Source { get; set; } = string.Empty;           // ai / teacher
  public string CreatedAt { get; set; } = string.Empty;
  /// <summary>null = 미인정 상태.</summary>
  public string? AcknowledgedAt { get; set; }
  public int? AcknowledgedBy { get; set; }

  /// <summary>
  /// A null or empty acknowledgement timestamp counts as not yet acknowledged.
  /// </summary>
  public bool IsUnacknowledged => string.IsNullOrEmpty(AcknowledgedAt);

  /// <summary>
  /// Backing cache for WrongItemList; it is not cleared when WrongItems is set, so a later
  /// assignment has no effect once the list has been read.
  /// </summary>
  private List<WrongItem>? _wrongItemList;

  /// <summary>WrongItems(JSON 문자열)를 WrongItem 리스트로 1회 캐시하여 역직렬화한다.</summary>
  public List<WrongItem> WrongItemList
  {
    get
    {
      if (_wrongItemList != null) return _wrongItemList;
      if (string.IsNullOrWhiteSpace(WrongItems))
      {
        _wrongItemList = new List<WrongItem>();
        return _wrongItemList;
      }
      try
      {
        // Property matching ignores case, so "questionNo" and "QuestionNo" both bind; a JSON null
        // literal becomes an empty list.
        _wrongItemList = JsonSerializer.Deserialize<List<WrongItem>>(WrongItems, new JsonSerializerOptions
        {
          PropertyNameCaseInsensitive = true,
        }) ?? new List<WrongItem>();
      }
      catch
      {
        // Any exception, not only a JSON error, becomes an empty list, and that empty list is
        // cached like a good result.
        _wrongItemList = new List<WrongItem>();
      }
      return _wrongItemList;
    }
  }
}
