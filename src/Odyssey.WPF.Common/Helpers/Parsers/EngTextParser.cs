using System.Text;

namespace Odyssey.WPF.Common.Helpers.Parsers;

/// <summary>
/// ENG_TEXT 파서 — 공백 분리.
///
/// 입력 예: "[이후];, I'{had worked}been working [~에 관해 얼마나;↑];How scary!"
///
/// 파싱 규칙:
///
///   "[" 로 시작하고 "]" 가 있는 어절은 Module 토큰.
///     - Text = "[" 와 "]" 사이 내용
///     - TrailingPunctuation = "]" 이후 나머지 문자열 전체
///     - 대괄호 안이 비어 있으면 Fixed 토큰으로 간주.
///   그 외 어절은 Fixed 토큰으로 간주.
/// </summary>
public static class EngTextParser
{
    public static List<EngToken> Parse(string? engText)
    {
        var result = new List<EngToken>();
        if (string.IsNullOrWhiteSpace(engText)) return result;

        // Only spaces and tabs split words, and runs of them produce no empty entries.
        var rawTokens = engText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        for (int rawIdx = 0; rawIdx < rawTokens.Length; rawIdx++)
        {
            string raw        = rawTokens[rawIdx];
            int    position   = rawIdx + 1;

            // "]" 가 뒤 어절에 있는 다중단어 모듈은 "]" 가 있는 어절까지 공백 하나로 이어 붙인다.
            if (raw[0] == '[' && !raw.Contains(']'))
            {
                // If no later word holds "]", the word stays alone and falls through to Fixed
                // below. Joined words get one space each, so tabs or repeated spaces inside
                // brackets are not kept.
                int closeRaw = Array.FindIndex(rawTokens, rawIdx + 1, t => t.Contains(']'));
                if (closeRaw > 0)
                {
                    raw    = string.Join(' ', rawTokens[rawIdx..(closeRaw + 1)]);
                    // The loop index moves past the joined words, while position keeps the first
                    // word's index.
                    rawIdx = closeRaw;
                }
            }

            // "[" 로 시작하는 어절인지 확인
            if (raw.Length >= 2 && raw[0] == '[')
            {
                int closeIdx = raw.IndexOf(']');
                if (closeIdx > 0)
                {
                    // "]" 이후 나머지 전체를 TrailingPunctuation 으로 저장
                    // 예: "[word]" → "" ,  "[word];" → ";" ,  "[word*];, chat" → ";, chat"
                    string inner    = raw[1..closeIdx];   // "[" ~ "]" 사이
                    string trailing = raw[(closeIdx + 1)..];

                    // Only a truly empty inner counts here. "[]" and "[];" become Fixed with the
                    // brackets kept in Text.
                    if (string.IsNullOrEmpty(inner))
                    {
                        result.Add(new EngToken(EngTokenType.Fixed, raw, position));
                        continue;
                    }

                    // 다중단어 모듈도 표시는 단일 토큰(1..N) 으로 유지.
                    result.Add(new EngToken(EngTokenType.Module, inner, position, trailing));
                    continue;
                }
            }

            // 고정 어절
            result.Add(new EngToken(EngTokenType.Fixed, raw, position));
        }

        return result;
    }

    /// <summary>토큰 목록의 Text 를 공백으로 이어 문자열로 재조립한다. (대괄호 없이)</summary>
    public static string Render(IEnumerable<EngToken> tokens)
    {
        // Only Text is joined, so brackets and TrailingPunctuation are dropped. A Module "had
        // been" with ";" renders as "had been".
        var sb    = new StringBuilder();
        bool first = true;
        foreach (var t in tokens)
        {
            if (!first) sb.Append(' ');
            sb.Append(t.Text);
            first = false;
        }
        return sb.ToString();
    }
}
