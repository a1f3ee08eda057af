namespace Syvara.Browser.Views
{
    public interface ISelectionService
    {
        void SetSelectedObject(object selectedObject);
    }
}
