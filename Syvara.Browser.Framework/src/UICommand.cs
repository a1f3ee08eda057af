using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework.Input
{
    public class UICommand : ICommand
    {
        private string text;
        private Image image;
        private bool enabled;
        private Keys shortcutKeys;

        public UICommand(bool enabled)
        {
            this.enabled = enabled;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Executed;

        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged("Text"); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; OnPropertyChanged("Image"); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public Keys ShortcutKeys
        {
            get { return shortcutKeys; }
            set { shortcutKeys = value; OnPropertyChanged("ShortcutKeys"); }
        }

        public void Execute()
        {
            if (enabled && Executed != null)
                Executed(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
