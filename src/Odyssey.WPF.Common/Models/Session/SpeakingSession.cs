/*
 * Holds one speaking session: the user's location record, new and review sentences, the total
 * units in the level (80 by default), and this session's mastery counts.
 */
using Odyssey.WPF.Common.Models.Content.Speaking;
using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Models.Session;

public class SpeakingSession
{
    public SpeakingUserLoc UserLoc                    { get; set; } = null!;
    public List<SpeakingSentence> NewSentences         { get; set; } = new();
    public List<SpeakingSentence> ReviewSentences      { get; set; } = new();
    public int    TotalUnitsInLevel                    { get; set; } = 80;

    // 이번 세션 완전 숙달 에메랄드 (9/9)
    public int     MasteryEmeraldCount                { get; set; }
    // 이번 세션 졸업 그린 (level=3, mastery=3)
    public int     MasteryGreenCount                  { get; set; }

    /// <summary>
    /// Each property read from UserLoc falls back when UserLoc is null: test mode off, unit 1,
    /// level 10.
    /// </summary>
    public bool    IsTestMode => UserLoc?.IsTestMode ?? false;
    public int     CurrentUnit => UserLoc?.CurrentUnitId ?? 1;
    public int     CurrentLevel => UserLoc?.CurrentLevel ?? 10;
}
