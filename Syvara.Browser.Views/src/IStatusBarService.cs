namespace Syvara.Browser.Views
{
    public interface IStatusBarService
    {
        void SetStatusText(string text);
    }
}
