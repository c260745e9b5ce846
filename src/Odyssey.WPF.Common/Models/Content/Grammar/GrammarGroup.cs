/*
 * Plain data holder with a tag code, group number, CNum, total count and optional description.
 */
namespace Odyssey.WPF.Common.Models.Content.Grammar;

public class GrammarGroup
{
    public string TagCode { get; set; } = "";
    public int    GroupNo { get; set; }
    public int    CNum { get; set; }
    public int    TotalCount { get; set; }

    public string? Description { get; set; }
}
