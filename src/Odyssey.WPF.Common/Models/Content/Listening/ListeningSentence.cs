using System.Text.Json.Serialization;

namespace Odyssey.WPF.Common.Models.Content.Listening;

/// <summary>
/// 닥테이션/쉐도잉 문장 — Odyssey_Content.Listening_Sentence 매핑.
/// </summary>
public class ListeningSentence
{
    public int    SentenceId  { get; set; }
    public int    ListId      { get; set; }
    public int    SentenceNo  { get; set; }
    public string SentenceEn  { get; set; } = "";
    public string SentenceKo  { get; set; } = "";
    public string? AudioClipUrl { get; set; }
    public string? Speaker      { get; set; }    // TTS 전용: AWS Polly 음성 ID (no DB col)
    /// <summary>
    /// IsActive is an int flag defaulting to 1. CreatedDt stays a string and is never parsed as a
    /// date.
    /// </summary>
    public int    IsActive      { get; set; } = 1;
    public string CreatedDt     { get; set; } = "";
}
