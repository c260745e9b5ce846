using Odyssey.WPF.Common.Models.Content.Writing;
using System;

namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// 쓰기 일반영어 스피킹 청크
/// </summary>
public record WritingPatternSpeakingChunk(
    int Index,
    byte[] AudioPcm,
    WritingPatternSpeaking Pattern
);

/// <summary>
/// 쓰기 일반영어 스피킹 결과
/// </summary>
public record WritingPatternSpeakingResult(
    int Index,
    int PatternId,
    string RecognizedText,
    bool IsCorrect
);
