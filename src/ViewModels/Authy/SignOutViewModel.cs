/*
 * Signs out as soon as it is built: it clears the in-memory token details and the stored copy the
 * loading page reads, then opens the login page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace FenroRo.ViewModels.Authy
{
    public partial class SignOutViewModel : BaseViewModel
    {
        public SignOutViewModel()
        {
            SignOut();
        }

        [RelayCommand]
        private async void SignOut()

        {
            App.TokensDetails = null;
            if (Preferences.ContainsKey("TokensDetails"))
            {
                Preferences.Remove("TokensDetails");
            }
            await Shell.Current.GoToAsync($"//LoginPage");
        }
    }
}
