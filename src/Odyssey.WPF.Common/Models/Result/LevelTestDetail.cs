/*
 * Pairs one level test header with its list of answer log items.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class LevelTestDetail
{
    public LevelTestDetailHeader Header { get; set; } = new();
    public List<LevelTestDetailLogItem> Logs { get; set; } = new();
}
