/*
 * Four per-area levels, each defaulting to 1 when not supplied.
 */
namespace Odyssey.WPF.Common.Models.Domain;

public class DomainTrackInfo
{
  public int VocabLevel { get; set; } = 1;
  public int GrammarLevel { get; set; } = 1;
  public int ReadingLevel { get; set; } = 1;
  public int SyntaxLevel { get; set; } = 1;
}
