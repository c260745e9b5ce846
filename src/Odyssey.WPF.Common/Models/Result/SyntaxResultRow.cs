namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one syntax question's result: the English text and overall correctness, the answer chunks,
/// the student's chunks with a syntax flag, and the Korean answer beside the student's Korean input
/// with its own flag.
/// </summary>
public class SyntaxResultRow
{
    public int                   Number              { get; set; }
    public string                EngText             { get; set; } = "";
    public bool                  IsCorrect           { get; set; }
    public List<ResultChunkCell> AnswerChunks        { get; set; } = new();
    public bool                  SyntaxCorrect       { get; set; }
    public List<ResultChunkCell> StudentSyntaxChunks { get; set; } = new();
    public bool                  KorCorrect          { get; set; }
    public string                KorAnswer           { get; set; } = "";
    public string                StudentKorInput     { get; set; } = "";
}
