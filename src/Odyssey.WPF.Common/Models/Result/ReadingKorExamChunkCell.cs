/*
 * Holds one chunk's score together with its English text, the answer translation and the student's
 * translation.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ReadingKorExamChunkCell
{
    public int    Score       { get; set; }   // 0/50/100
    public string EngChunk    { get; set; } = "";
    public string AnswerKor   { get; set; } = "";
    public string StudentKor  { get; set; } = "";
}
