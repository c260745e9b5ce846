namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// 서버 wrong_items JSON 배열의 한 요소.
/// PendingDiagnosis.WrongItems는 string으로 보존하고,
/// 필요할 때 이 타입으로 역직렬화해서 쓴다.
/// </summary>
public class WrongItem
{
  /// <summary>
  /// Bound by property name, ignoring case, through the options used in
  /// PendingDiagnosis.WrongItemList.
  /// </summary>
  public int QuestionNo { get; set; }
  public string QuestionType { get; set; } = string.Empty;
  public string CorrectAnswer { get; set; } = string.Empty;
  public string StudentAnswer { get; set; } = string.Empty;
}
