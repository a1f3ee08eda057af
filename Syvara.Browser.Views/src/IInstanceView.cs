/*
 * Contract for a view that holds and shows one Instance.
 */
using Syvara.Files;

namespace Syvara.Browser.Views
{
    interface IInstanceView
    {
        Instance Instance { get; set; }
    }
}
