/*
 * Signs users in, registers them, requests password resets and confirmation mails, and fetches a
 * user by name and a paybill by reference from the backend. Each method builds its own HttpClient
 * for a single request and reads the reply as JSON. Login decodes the returned access token with
 * GetAllRoles and stores the roles on the result it hands back. ForgotPassword and SignUp both
 * write to the responseManager field and return it, so it holds the last such reply on this
 * instance.
 */
using Newtonsoft.Json;
using SharedModels;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace FenroRo.Services
{
    public class AuthyService : IAuthyService
    {
        /// <summary>
        /// Created once per instance; ForgotPassword sets only its Message, while SignUp replaces
        /// the whole object.
        /// </summary>
        ResponseManager responseManager = new ResponseManager();

        public AuthyService()
        {

        }

        public async Task<ResponseTokenDto> Login(LoginUserDto loginDto)
        {
            // Sign-in, like ForgotPassword and SignUp, sets App.url itself rather than going
            // through App.CheckLoginStatus, since no token exists yet.
            using var client = new HttpClient();
            client.BaseAddress = App.url;
            var httpContent = new StringContent(JsonConvert.SerializeObject(loginDto), Encoding.UTF8, "application/json");

            // Stays null when PostAsync throws, because the catch below discards the exception;
            // the next check then turns any network failure into a null result.
            HttpResponseMessage response = null;

            try
            {
                response = await client.PostAsync($"/api/Auth/login", httpContent);
            }
            catch (Exception)
            {
            }

            if (response == null)
            {
                return null;
            }

            var apiResponse = response.Content.ReadAsStringAsync().Result;
            ResponseTokenDto? results = null;
            // A non-2xx status skips this block and still returns null, the same value as an
            // unreachable server, so callers cannot tell the two apart from the result alone.
            if (response.IsSuccessStatusCode)
            {
                results = JsonConvert.DeserializeObject<ResponseTokenDto>(apiResponse);
                // A 2xx reply with no access token is read again as a ResponseManager so the
                // caller can show the server's message. If that reply carries no Message either,
                // reply is null and the next lines throw.
                if (results != null && !String.IsNullOrEmpty(results.AccessToken))
                {
                    var roles = await GetAllRoles(results.AccessToken);
                    results.Roles = roles;
                }
                else
                {
                    var reply = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);
                    results = new ResponseTokenDto();
                    results.MessageResponse = reply.Message;
                }
            }
            return results;
        }

        /// <summary>
        /// Reads the token's payload without checking its signature and joins every claim whose
        /// type equals the ClaimTypes.Role URI exactly, upper-cased and ended with a semicolon.
        /// Example: role claims "admin" and "user" build "ADMIN;", then "ADMIN;USER;", and the
        /// final TrimEnd gives "ADMIN;USER". A null token or one without such claims gives an empty
        /// string. Nothing in it is awaited, so it completes synchronously.
        /// </summary>
        public async Task<string> GetAllRoles(string bearerToken)
        {
            string roles = "";
            if (bearerToken != null)
            {
                var jwtSecurityToken = new JwtSecurityToken(bearerToken);
                var claims = jwtSecurityToken.Claims;

                foreach (Claim claim in claims)
                {
                    if (claim.Type == ClaimTypes.Role)
                    {
                        roles = roles.Trim() + claim.Value.ToUpper() + ';';
                    }

                }
            }
            return roles.TrimEnd(';');
        }
        /// <summary>
        /// On a non-2xx reply the caller gets an empty DetailedUserDto rather than null.
        /// </summary>
        public async Task<DetailedUserDto> GetUser(string token, string userName)
        {
            DetailedUserDto user = new DetailedUserDto();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Auth/GetUserByName?name=" + userName);
            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                user = JsonConvert.DeserializeObject<DetailedUserDto>(apiResponse);
            }
            return user;
        }

        public async Task<DatailedPaybillDto> GetPaybillByRef(string refUserId, string token)
        {
            DatailedPaybillDto paybill = new DatailedPaybillDto();
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            // refUserId reaches the server twice: as a JSON string body and as the name query
            // value.
            var httpContent = new StringContent(JsonConvert.SerializeObject(refUserId), Encoding.UTF8, "application/json");

            using HttpResponseMessage response = await client.PostAsync($"/api/Paybill/GetByRefId?name=" + refUserId, httpContent);

            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                paybill = JsonConvert.DeserializeObject<DatailedPaybillDto>(apiResponse);
            }
            return paybill;
        }

        public async Task<ResponseManager> ResendConfirmationEmail()
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            // Posts with no body and parses the reply as a ResponseManager whatever its status
            // code.
            var response = await client.PostAsync($"/api/Auth/ResendEmailConfirmation", null);
            var apiResponse = response.Content.ReadAsStringAsync().Result;
            ResponseManager results = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);
            return results;
        }

        public async Task<ResponseManager> ForgotPassword(string email)
        {
            using var client = new HttpClient();
            client.BaseAddress = App.url;
            var httpContent = new StringContent(JsonConvert.SerializeObject(email), Encoding.UTF8, "application/json");
            var response = await client.PostAsync($"/api/Auth/ForgetPassword", httpContent);
            var apiResponse = response.Content.ReadAsStringAsync().Result;

            var responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);

            // Success is judged from the body's IsSuccess flag, not the HTTP status. On failure
            // the raw body becomes the message; on success a fixed text replaces the server's. The
            // field's IsSuccess is not set here and keeps whatever value it already had.
            if (!(responseManager.IsSuccess))
            {
                this.responseManager.Message = apiResponse ?? "";
            }
            else
            {
                this.responseManager.Message = "Email sent to registered email address successfully, check your Inbox";
            }

            return this.responseManager;
        }

        //signup
        public async Task<ResponseManager> SignUp(RegisterDto registerDto, string ownPaybill)
        {
            // The comparison is exact and case-sensitive: only "NO" gives the User role, while
            // "no", "YES" or null all give Reseller.
            if (ownPaybill == "NO")
            {
                registerDto.Roles = new Collection<string> { "User" };
            }
            else
            {
                registerDto.Roles = new Collection<string> { "Reseller" };
            }

            using var client = new HttpClient();
            client.BaseAddress = App.url;
            var httpContent = new StringContent(JsonConvert.SerializeObject(registerDto), Encoding.UTF8, "application/json");
            using var response = await client.PostAsync($"/api/Auth/register", httpContent);
            var apiResponse = response.Content.ReadAsStringAsync().Result;
            // Replaces the shared field with the server's reply, so a later ForgotPassword call
            // writes its message into this same object.
            responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResponse);
            return responseManager;
        }

    }

}
