namespace Odyssey.WPF.Common.Helpers.Parsers;

/// <summary>
/// 영문 어절 토큰.
///
/// 화면 표시 규칙:
///   모듈   : "[표시단어]" — 대괄호로 묶인 모듈 어절.
///   고정   : 그대로 표시.
///
///   모듈   : Text = 대괄호 안 내용, "]" 뒤의 꼬리부분은 TrailingPunctuation 으로 저장.
///            여러 단어(공백)를 포함할 수 있음.
///   고정   : 원본 그대로.
/// </summary>
public sealed class EngToken
{
    /// <summary>토큰 종류.</summary>
    public EngTokenType Type { get; }

    /// <summary>
    /// 표시되는 텍스트.
    ///   Module : 대괄호 안 표시단어, 공백 가능
    ///   Fixed  : 원본 그대로
    /// </summary>
    public string Text { get; }

    /// <summary>원본 어절 인덱스 (1-based). 중복 단어도 구분 가능.</summary>
    public int Position { get; }

    /// <summary>
    /// 모듈 토큰에만 의미 있음.
    ///   "]" 뒤에 이어지는 나머지 문자열 전체 (없으면 "").
    /// </summary>
    public string TrailingPunctuation { get; }

    /// <summary>
    /// Values are fixed at construction. trailingPunctuation defaults to "", so Fixed tokens never
    /// hold null there.
    /// </summary>
    public EngToken(EngTokenType type, string text, int position, string trailingPunctuation = "")
    {
        Type               = type;
        Text               = text;
        Position           = position;
        TrailingPunctuation = trailingPunctuation;
    }

    public override string ToString() =>
        Type == EngTokenType.Module ? $"[{Text}]{TrailingPunctuation}@{Position}"
                                    : $"{Text}@{Position}";
}
