using System;
using System.Windows.Forms;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    /// <summary>
    /// Views any instance in a property grid.
    /// </summary>
    class PropertyView : UserControl, IInstanceView
    {
        private PropertyGrid propertyGrid = new PropertyGrid();

        public PropertyView(IServiceProvider serviceProvider)
        {
            propertyGrid.Dock = DockStyle.Fill;
            Controls.Add(propertyGrid);
        }

        public Instance Instance
        {
            get { return (Instance)propertyGrid.SelectedObject; }
            set { propertyGrid.SelectedObject = value; }
        }
    }
}
