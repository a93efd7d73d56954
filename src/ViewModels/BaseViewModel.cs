/*
 * Holds state shared by the app's view models: busy and role flags, title, version and user name,
 * all raised as change notifications through ObservableObject. Role flags and the user name come
 * from reading the "TokensDetails" preference and deserializing it as a ResponseTokenDto on every
 * call, so they reflect whatever token is stored at that moment. The constructor sets only
 * IsAdmin; SetUserName, IsSysAdminRole and IsP2pRole change nothing until a caller invokes them.
 * SignOut removes that preference and then navigates to the login route.
 */
using SharedModels;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;


namespace FenroRo.ViewModels;

public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty] bool isAdmin;
    [ObservableProperty] bool isSysAdmin;

    /// <summary>
    /// The attribute raises a change for IsNotP2p whenever IsP2p changes, so bindings to the
    /// inverse update as well; isBusy and IsNotBusy below work the same way.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsNotP2p))]
    bool isP2p;
    public bool IsNotP2p => !IsP2p;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsNotBusy))]
    bool isBusy;
    public bool IsNotBusy => !IsBusy;

    [ObservableProperty] string title;
    [ObservableProperty] string appVersion = " v" + AppInfo.Version.ToString();
    /// <summary>
    /// Shows the uppercased app name until SetUserName finds a non-empty user name in the stored
    /// token.
    /// </summary>
    [ObservableProperty] string userName = AppInfo.Name.ToUpper();

    public BaseViewModel()
    {
        IsAdminRole();
    }
    
    public void SetUserName()
    {
        string tokenInfo = Preferences.Get("TokensDetails", "");
        if (tokenInfo != null)
        {
            ResponseTokenDto responseTokenDto = JsonConvert.DeserializeObject<ResponseTokenDto>(tokenInfo);
            if (responseTokenDto != null && !string.IsNullOrEmpty(responseTokenDto.UserName))
            {                
                UserName = responseTokenDto.UserName.ToUpper();
            }
        }
    }

    public void IsAdminRole()
    {
        IsAdmin = false;//important to set it always false
        string tokenInfo = Preferences.Get("TokensDetails", "");
        if (tokenInfo != null)
        {
            ResponseTokenDto responseTokenDto = JsonConvert.DeserializeObject<ResponseTokenDto>(tokenInfo);
            if (responseTokenDto != null && responseTokenDto.Roles != null)
            {
                // Roles is matched as an uppercased substring, so a roles string such as
                // "SysAdmin" becomes "SYSADMIN" and sets IsAdmin, as does any role text containing
                // ADMIN.
                string roles = responseTokenDto.Roles.ToUpper();
                if (roles.Contains("ADMIN") || roles.Contains("SYSADMIN"))
                {
                    IsAdmin = true;
                }
            }            
        }
    }

    public void IsSysAdminRole()
    {
        IsSysAdmin = false;//important to set it always false
        string tokenInfo = Preferences.Get("TokensDetails", "");
        if (tokenInfo != null)
        {
            ResponseTokenDto responseTokenDto = JsonConvert.DeserializeObject<ResponseTokenDto>(tokenInfo);
            if (responseTokenDto != null && responseTokenDto.Roles != null && responseTokenDto.Roles.ToUpper().Contains("SYSADMIN"))
            {
                IsSysAdmin = true;
            }
        }
    }
    public void IsP2pRole()
    {
        IsP2p = false;//important to set it always false
        string tokenInfo = Preferences.Get("TokensDetails", "");
        if (tokenInfo != null)
        {
            ResponseTokenDto responseTokenDto = JsonConvert.DeserializeObject<ResponseTokenDto>(tokenInfo);
            if (responseTokenDto != null && responseTokenDto.Roles != null && responseTokenDto.Roles.ToUpper().Contains("P2P"))
            {
                IsP2p = true;
            }
        }
    }
    async void SignOut()
    {
        if (Preferences.ContainsKey("TokensDetails"))
        {
            Preferences.Remove("TokensDetails");
        }
        await Shell.Current.GoToAsync("//LoginPage");
    }
}
