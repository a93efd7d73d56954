/*
 * Shell-level view model that adds nothing to its base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace FenroRo.ViewModels
{
    public partial class AppShellViewModel : BaseViewModel
    {
        public AppShellViewModel()
        {
        }
    }
}
