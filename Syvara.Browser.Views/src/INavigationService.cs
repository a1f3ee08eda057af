/*
 * Contract for moving the browser to an instance or displaying a given control.
 */
using System.Windows.Forms;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    public interface INavigationService
    {
        void NavigateToInstance(Instance instance);

        void ShowView(Control view);
    }
}
