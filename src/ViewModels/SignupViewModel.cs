using SharedModels;
using FenroRo.Services;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;


namespace FenroRo.ViewModels;

public partial class SignupViewModel : BaseViewModel
{
    /// <summary>
    /// Assigned once in the constructor; nothing in this class calls it yet.
    /// </summary>
    readonly IAuthyService _authyService;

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

    /// <summary>
    /// The generated command is GotoLoginPageCommand; the absolute route replaces the navigation
    /// stack rather than pushing onto it.
    /// </summary>
    [RelayCommand]
    async void GotoLoginPage()
    {
        await Shell.Current.GoToAsync("///LoginPage");
    }
}
