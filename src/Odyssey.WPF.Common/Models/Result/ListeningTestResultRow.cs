/*
 * Holds one listening question's result: a nullable student choice beside the answer number, the
 * direction, an optional audio clip URL and the question's sentences.
 */
using Odyssey.WPF.Common.Models.Content.Listening;

namespace Odyssey.WPF.Common.Models.Result;

public class ListeningTestResultRow
{
    public int QueNo { get; set; }
    public int ListId { get; set; }
    public int? StudentAnswer { get; set; }
    public int Answer { get; set; }
    public string Direction { get; set; } = "";
    public bool IsCorrect { get; set; }
    public string? AudioClipUrl { get; set; }
    public List<ListeningSentence> Sentences { get; set; } = new();
}
