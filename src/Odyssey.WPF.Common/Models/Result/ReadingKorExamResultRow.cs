namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// One passage with its per-chunk grading; Chunks starts as an empty list.
/// </summary>
public class ReadingKorExamResultRow
{
    public int    Number       { get; set; }
    public double AverageScore { get; set; }   // 청크 자동 채점 결과의 평균 (0~100)
    public string EngText      { get; set; } = "";   // 지문 영문 (풀 텍스트)
    public List<ReadingKorExamChunkCell> Chunks { get; set; } = new();   // 청크별 채점
}
