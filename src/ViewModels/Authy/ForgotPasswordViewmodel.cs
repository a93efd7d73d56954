/*
 * Sends a password-reset request for the entered email through the injected auth service, shows
 * the result in an alert and, on success, returns to the login page. The busy flag stops a second
 * tap from starting another request while one is pending.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using Microsoft.Maui.Graphics.Text;

namespace FenroRo.ViewModels.Authy
{
    public partial class ForgotPasswordViewmodel : BaseViewModel
    {

        private readonly IAuthyService _authyService;
        /// <summary>
        /// The toolkit generates the public Email property from this field, and the command reads
        /// that property.
        /// </summary>
        [ObservableProperty]
        string _Email;
        public ForgotPasswordViewmodel(IAuthyService authyService)
        {
            _authyService = authyService;
        }
        [RelayCommand]
        async void ForgotPassword()
        {
            // A blank or whitespace-only email does nothing at all, and no alert is shown.
            if (!string.IsNullOrWhiteSpace(Email))
            {
                if (IsBusy)
                    return;
                try
                {
                    IsBusy = true;
                    await _authyService.ForgotPassword(Email);
                    await Shell.Current.DisplayAlert("Response", "Instructions to reset password sent to your email inbox", "OK");
                    // Reached only if the request did not throw; the absolute route replaces the
                    // navigation stack with the login page.
                    await Shell.Current.GoToAsync($"///LoginPage");
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
                }
                finally
                {
                    // Cleared even after a failure, so the command can be run again.
                    IsBusy = false;
                }
            }
        }

        [RelayCommand]
        async void GotoLoginPage()
        {

            await Shell.Current.GoToAsync($"///LoginPage");
        }

    }
}
