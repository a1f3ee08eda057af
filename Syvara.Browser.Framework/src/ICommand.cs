/*
 * A command shared by the items that show it: text, image, enabled state and shortcut live here,
 * and every change is announced with the name of the property that changed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework.Input
{
    public interface ICommand : INotifyPropertyChanged
    {
        string Text { get; set; }
        Image Image { get; set; }
        bool Enabled { get; set; }
        Keys ShortcutKeys { get; set; }
        void Execute();
    }

    public interface IToggleCommand : ICommand
    {
        CheckState CheckState { get; set; }
    }
}
