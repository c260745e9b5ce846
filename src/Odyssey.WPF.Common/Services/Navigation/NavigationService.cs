/*
 * Shows a view by assigning it to a content presenter supplied through Initialize, so Initialize
 * must run first. Lock and Unlock only toggle a flag read through IsLocked.
 */
using System.Windows.Controls;

namespace Odyssey.WPF.Common.Services.Navigation
{
    public class NavigationService
    {
        private ContentPresenter? _mainContent;

        public void Initialize(ContentPresenter mainContent)
        {
            _mainContent = mainContent;
        }

        public void Navigate(object view)
        {
            // Before Initialize, navigation does nothing and raises no error.
            if (_mainContent == null)
                return;

            _mainContent.Content = view;
        }

        private bool _isLocked;

        public void Lock()
        {
            _isLocked = true;
        }

        public void Unlock()
        {
            _isLocked = false;
        }

        public bool IsLocked => _isLocked;
    }
}
