/*
 * Declares WordLearningType with four members: Text, Image, Video, Etymology.
 */
namespace Odyssey.WPF.Common.Models.Content.Word
{
    public enum WordLearningType { Text, Image, Video, Etymology }
}
