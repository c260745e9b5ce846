namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// One choice line; Number holds display text, not an integer.
/// </summary>
public class ResultChoiceLine
{
    public string Number { get; set; } = "";   // "①" 등
    public string Text   { get; set; } = "";   // "because we were in a circus"
    public string Tag    { get; set; } = "";
}
