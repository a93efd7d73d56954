/*
 * Chooses the first page at start-up. With no stored token details it opens the login page.
 * Otherwise it reads the stored access token's expiry and either sends the user back to login or
 * keeps the details in App.TokensDetails and opens the transactions page.
 */
using Newtonsoft.Json;
using SharedModels;
using System.IdentityModel.Tokens.Jwt;

namespace FenroRo.ViewModels.Authy
{
    public class LoadingPageViewModel : BaseViewModel
    {
        public LoadingPageViewModel()
        {
            CheckTokenDetails();

        }
        private async void CheckTokenDetails()
        {
            // The empty-string default makes a missing key take the login branch.
            var val = Preferences.Get("TokensDetails","");
            if (string.IsNullOrWhiteSpace(val))
            {
                await Shell.Current.GoToAsync($"//LoginPage");
            }
            else
            {
                var response = JsonConvert.DeserializeObject<ResponseTokenDto>(val);
                var handler = new JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadToken(response.AccessToken) as JwtSecurityToken;

                // Only the expiry decides the branch; ValidTo is in UTC, so it is compared with
                // DateTime.UtcNow.
                if (jwtSecurityToken.ValidTo < DateTime.UtcNow)
                {
                    await Shell.Current.DisplayAlert("User session expired", "Please login again", "OK");
                    await Shell.Current.GoToAsync($"//LoginPage");

                }
                else
                {
                    App.TokensDetails = response;
                    await Shell.Current.GoToAsync($"//TransactionsPage");
                }
            }


        }

    }
}
