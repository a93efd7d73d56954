/*
 * Calls the backend's user endpoints under the current login. Users is gated by
 * App.TokensDetails.Roles: blank roles or roles without "ADMIN" give null, while an admin gets the
 * fetched list, or an empty one if the request fails. UserDetails and UpdateUser run for any
 * caller and fall back to an empty user or a failed-message answer.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SharedModels;
using System.Net.Http.Json;
using System.Text;

namespace FenroRo.Services
{
    public class UserService : IUserService
    {
        readonly ILogger<UserService> _logger;
        public UserService(ILogger<UserService> logger)
        {
            _logger = logger;
        }
        public async Task<List<DetailedUserDto>> Users()
        {
            if (String.IsNullOrWhiteSpace(App.TokensDetails.Roles))
                return null;
            // Contains is case-sensitive here, unlike IsAdminConverter, which uppercases first; a
            // role stored as "Admin" passes the converter but not this check.
            if (App.TokensDetails.Roles.Contains("ADMIN")
                || App.TokensDetails.Roles.Contains("SYSADMIN"))
            {
                using var client = new HttpClient();
                await App.CheckLoginStatus(client);

                // An admin whose request fails gets this empty list, which tells a failed fetch
                // apart from the null given to non-admins.
                var userslist = new List<DetailedUserDto>();

                using var httpResponse = await client.GetAsync("/api/Auth/GetAllUser");
                if (httpResponse.IsSuccessStatusCode)
                {
                    string data = httpResponse.Content.ReadAsStringAsync().Result;

                    userslist = JsonConvert.DeserializeObject<List<DetailedUserDto>>(data);
                }

                return userslist;
            }

            return null;
        }

        public async Task<DetailedUserDto> UserDetails(string Id)
        {
            // A new, empty user each call, returned when the id is blank or the request fails.
            DetailedUserDto user = new();
            using var client = new HttpClient();
            // The login check runs even when Id is blank and no request follows.
            await App.CheckLoginStatus(client);

            if (!string.IsNullOrWhiteSpace(Id))
            {
                using var httpResponse = await client.GetAsync("/api/Auth/GetUserById?id=" + Id);
                if (httpResponse.IsSuccessStatusCode)
                {
                    string data = httpResponse.Content.ReadAsStringAsync().Result;

                    user = JsonConvert.DeserializeObject<DetailedUserDto>(data);
                }
            }
            return user;
        }

        public async Task<ResponseManager> UpdateUser(EditUserDto model)
        {
            ResponseManager responseManager = new ResponseManager();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var stringContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            using HttpResponseMessage httpResponse = await client.PutAsync("/api/Auth/EditUser", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;

            if (httpResponse.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(data);
                return responseManager;
            }

            // The failure message joins a fixed prefix to the server body, so a body "Not found"
            // becomes "User update Failed, Not found". IsSuccess keeps whatever value a new
            // ResponseManager starts with.
            responseManager.Message = "User update Failed, " + data;
            return responseManager;
        }


       
    }
}
