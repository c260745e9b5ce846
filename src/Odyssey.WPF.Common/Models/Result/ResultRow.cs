/*
 * Holds one result row for display: choice lines for multiple-choice questions, and comment,
 * student input and correct answer fields for short-answer ones, with IsMultipleChoice flagging
 * the kind.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ResultRow
{
    public int    Number            { get; set; }
    public string Mark              { get; set; } = "";
    public string Direction         { get; set; } = "";
    public string Example           { get; set; } = "";
    public List<ResultChoiceLine> Choices { get; set; } = new();  // 객관식
    public bool IsMultipleChoice    { get; set; }
    public string Comment           { get; set; } = "";                           // 문법 주관식
    public string ShortAnswerInput   { get; set; } = "";  // 학생 입력
    public string ShortAnswerCorrect { get; set; } = "";  // 정답
}
