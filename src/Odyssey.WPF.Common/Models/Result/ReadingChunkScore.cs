/*
 * Holds one graded reading chunk: its index, a grade step that defaults to WRONG, the score, the
 * student's input and the original answer text.
 */
namespace Odyssey.WPF.Common.Models.Result;

public sealed class ReadingChunkScore
{
    public int    ChunkIdx   { get; init; }
    public string GradeStep  { get; init; } = "WRONG";  // "CORRECT" | "WRONG"
    public int    Score      { get; init; }
    public string StudentInput { get; init; } = "";
    public string AnswerInput  { get; init; } = "";     // WordEr masked 제출용 정답 원본
}
