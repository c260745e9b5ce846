/*
 * Holds the academy code; Code throws until SetCode stores a non-blank value, and Clear empties it
 * again.
 */
namespace Odyssey.WPF.Common.Services.App;

public class AcademyContext
{
    private string? _code;

    public string Code =>
        string.IsNullOrWhiteSpace(_code)
            ? throw new InvalidOperationException(
                "AcademyContext.Code 는 로그인 후에만 사용 가능합니다. " +
                "로그인 흐름에서 SetCode() 가 호출되었는지 확인하세요.")
            : _code;

    /// <summary>
    /// A null argument becomes an empty string, which Code still rejects.
    /// </summary>
    public void SetCode(string code) => _code = code ?? "";

    public void Clear() => _code = null;
}
