/*
 * Collects registration form fields as observable properties and, through the SignUp command,
 * packs them into a RegisterDto sent to IAuthyService together with the paybill value, reporting
 * the service's message or any exception in an alert. GotoLoginPage navigates back to the login
 * route.
 */
using SharedModels;
using FenroRo.Services;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;


namespace FenroRo.ViewModels;

public partial class SignupViewModel : BaseViewModel
{
    /// <summary>
    /// Assigned once in the constructor; SignUp sends the form through it.
    /// </summary>
    readonly IAuthyService _authyService;

    /// <summary>
    /// Each underscore-prefixed field produces a public property (Username, Password and so on)
    /// that the form binds to and SignUp reads.
    /// </summary>
    [ObservableProperty] string _username;
    [ObservableProperty] string _password;
    [ObservableProperty] string _confirmPassword;
    [ObservableProperty] string _firstName;
    [ObservableProperty] string _lastName;
    [ObservableProperty] string _email;
    [ObservableProperty] string _phone;
    [ObservableProperty] string _ownPaybill;
    [ObservableProperty] string _terms;
    [ObservableProperty] RegisterDto _RegisterDto;

    public SignupViewModel(IAuthyService authyService)
    {
        _authyService = authyService;
        
    }

    [RelayCommand]
    async Task SignUp()
    {
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            RegisterDto = new RegisterDto
            {
                Username = Username,
                Password = Password,
                ConfirmPassword = ConfirmPassword,
                FirstName = FirstName,
                LastName = LastName,
                Email = Email,
                Phone = Phone
            };
            // OwnPaybill is not part of RegisterDto, so it goes to the service as a separate
            // argument.
            var response = await _authyService.SignUp(RegisterDto, OwnPaybill);
            // A null message shows an empty alert body instead of failing.
            await Shell.Current.DisplayAlert("Response", response.Message ?? "", "OK");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg: {ex.Message}", "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    async void GotoLoginPage()
    {
        await Shell.Current.GoToAsync("///LoginPage");
    }
}
