/*
 * Signs a user in. The login command checks the typed user name and password and sends them, with
 * the app version, to the auth service. On success it stores the returned tokens as JSON in
 * Preferences under TokensDetails and in App.TokensDetails, then goes to the transactions page. A
 * response without an access token is shown as an error, or, when its message asks for an app
 * update, the command offers to open the link in that message. Two more commands open the sign-up
 * and forgot-password pages.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;

namespace FenroRo.ViewModels;

public partial class LoginViewModel : BaseViewModel
{
    private readonly IAuthyService _authyService;

    [ObservableProperty] private string? _User;
    [ObservableProperty] private string? _Password;

    public LoginViewModel(IAuthyService authyService)
    {
        _authyService = authyService;
    }

    [RelayCommand]
    public async Task LoginAsync()
    {
        // Empty input is rejected before the busy check, so this alert shows even while a login is
        // running.
        if (string.IsNullOrWhiteSpace(User) || string.IsNullOrWhiteSpace(Password))
        {
            await Shell.Current.DisplayAlert("Error", "Username and Password cannot be empty.", "OK");
            return;
        }

        if (IsBusy)
        {
            return;
        }

        try
        {
            IsBusy = true;
            var userLoginDto = new LoginUserDto
            {
                User = User,
                Password = Password,
                AppVersion = AppInfo.Version.ToString().Replace("v", "")
            };

            var response = await _authyService.Login(userLoginDto);

            if (!string.IsNullOrWhiteSpace(response?.AccessToken))
            {

                // UserName comes from the typed input and the other fields from the service
                // response.
                var token = new ResponseTokenDto
                {
                    UserName = User,
                    AccessToken = response.AccessToken,
                    RefreshToken = response.RefreshToken,
                    AccessTokenExpiryDate = response.AccessTokenExpiryDate,
                    RefreshTokenExpiryDate = response.RefreshTokenExpiryDate,
                    Roles = response.Roles
                };

                // Any token saved by an earlier login is replaced.
                if (Preferences.ContainsKey("TokensDetails"))
                {
                    Preferences.Remove("TokensDetails");
                }
                Preferences.Set("TokensDetails", Newtonsoft.Json.JsonConvert.SerializeObject(token));

                // The same object is also held in App.TokensDetails for the running session.
                App.TokensDetails = token;

                // The absolute route replaces the navigation stack, so going back doesn't return
                // to the login page.
                await Shell.Current.GoToAsync("//TransactionsPage");
            }
            else
            {
                if(response.MessageResponse.Contains("App UPDATE REQUIRE"))
                {
                    // The link is taken as everything from the first occurrence of https to the
                    // end of the message.
                    var url = response.MessageResponse.Substring(response.MessageResponse.IndexOf("https"));
                   bool confirm = await Shell.Current.DisplayAlert("Alert", $"{response?.MessageResponse}.", "Yes","No");

                    // Declining leaves the user on the login page without opening the link.
                    if (!confirm)
                    {
                        return;   
                    }

                    await Launcher.OpenAsync(new Uri(url ?? ""));
                }
                else
                {
                    await Shell.Current.DisplayAlert("Error",
                           $"{response?.MessageResponse}.", "OK");
                }
              
            }
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
                $"Error msg: {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async void GotoSignUpPage()
    {
        await Shell.Current.GoToAsync("SignUpPage");
    }

    [RelayCommand]
    private async void ForgotPassword()
    {
        await Shell.Current.GoToAsync("ForgotPasswordPage");
    }
}
