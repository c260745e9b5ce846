/*
 * Declares ExamType, whose two members use Korean identifiers.
 */
namespace Odyssey.WPF.Common.Models.Content.Common
{
    public enum ExamType { 영어쓰기, 어원빈칸 }
}
