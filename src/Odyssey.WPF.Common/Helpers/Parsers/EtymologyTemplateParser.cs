/*
 * Declares the two-member token kind enum EngTokenType.
 */
namespace Odyssey.WPF.Common.Helpers.Parsers
{
    public enum EngTokenType { Fixed, Module }
}
