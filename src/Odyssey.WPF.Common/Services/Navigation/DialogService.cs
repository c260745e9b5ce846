/*
 * Declares a dialog service class that has no members.
 */
namespace Odyssey.WPF.Common.Services.Navigation
{
    public class DialogService
    {
    }
}
