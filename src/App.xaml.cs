/*
 * Holds app-wide session state (the server URL, token details and an Mpesa sync record) and
 * prepares HttpClients so that requests go to that server with the stored bearer token.
 */
namespace FenroRo;

using SharedModels;
using SharedModels.MobiApp;
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using static Microsoft.Maui.Networking.Connectivity;

public partial class App : Application
{
    public static Uri url = new Uri("https://mobiapp.example");
    public static ResponseTokenDto TokensDetails;
    public static MpesaSyncDto MpesaSyncDto;

    public App()
    {
        InitializeComponent();

        // The Shell becomes the root page, so the Shell.Current alert and navigation used below
        // have a shell to act on.
        MainPage = new AppShell();

    }
    public static async Task CheckLoginStatus(HttpClient client)
    {        
        var tokens = TokensDetails;
        // The base address lets callers use relative paths such as api/Announcement/...;
        // TokensDetails must be assigned before this call, or reading its tokens fails.
        client.BaseAddress = url;
        if (!string.IsNullOrWhiteSpace(tokens.AccessToken) && System.DateTime.Now <= Convert.ToDateTime(tokens.AccessTokenExpiryDate)) // If the access token is present and has not expired (comparison between time now and expiry date).
        {
            client.DefaultRequestHeaders.Add("Authorization", $"Bearer {tokens.AccessToken}");
        }
        else
        {
            await Shell.Current.DisplayAlert("User session expired", "Please login again", "OK");
            await Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
