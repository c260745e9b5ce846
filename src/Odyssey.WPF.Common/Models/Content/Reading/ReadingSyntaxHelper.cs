namespace Odyssey.WPF.Common.Models.Content.Reading;

/// <summary>
/// Reading_Syntax_Helper 테이블 매핑 — 청크(어절)별 2~3줄 방향 가이드.
/// ChunkCode 는 매칭 %like% 용, ChunkIdx 는 문장 내 0-base 절대 인덱스.
/// </summary>
public class ReadingSyntaxHelper
{
    public int    HelperId     { get; set; }
    public int    CourseId     { get; set; }
    /// <summary>
    /// SentenceId and ChunkIdx are nullable, so a helper row may lack a fixed sentence or chunk
    /// position.
    /// </summary>
    public int?   SentenceId   { get; set; }
    public int?   ChunkIdx     { get; set; }
    public string? ChunkCode   { get; set; }
    public string? StudentInput { get; set; }
    public string Message      { get; set; } = "";
    public int    IsActive     { get; set; } = 1;
    public string CreatedDt    { get; set; } = "";
}
