/*
 * Calls the backend's vendor endpoints, gating each on App.TokensDetails.Roles. Listing, editing
 * and detail lookup return null for blank roles and need a role containing "ADMIN". For a
 * non-admin, Vendors gives null, VendorDetails gives an empty vendor and EditVendor gives whatever
 * the responseManager field last held. TurnP2pOnOff needs only non-blank roles and reports success
 * as a bool.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SharedModels;
using SharedModels.Vendor;
using System.Net;
using System.Net.Http.Json;
using System.Text;

namespace FenroRo.Services
{
    public class VendorService : IVendorService
    {
        readonly ILogger<VendorService> _logger;
        /// <summary>
        /// Kept between calls, so for a non-admin EditVendor returns the previous call's result; a
        /// failed edit answers with a new one.
        /// </summary>
        ResponseManager responseManager = new ResponseManager();
        public VendorService(ILogger<VendorService> logger)
        {
            _logger = logger;
        }

        public async Task<List<VendorDto>> Vendors()
        {
           
            if (String.IsNullOrWhiteSpace(App.TokensDetails.Roles))
                return null;
            if (App.TokensDetails.Roles.Contains("ADMIN")
                || App.TokensDetails.Roles.Contains("SYSADMIN"))
            {
                using var client = new HttpClient();
                await App.CheckLoginStatus(client);

                var vendorsList = new List<VendorDto>();

               // The paged-sorted endpoint is called with no query string.
               using var httpResponse = await client.GetAsync("/api/Vendor/GetAllVendorsPagedSorted");
                if (httpResponse.IsSuccessStatusCode)
                {
                    string data = httpResponse.Content.ReadAsStringAsync().Result;

                    vendorsList = JsonConvert.DeserializeObject<List<VendorDto>>(data);
                }

                // An admin whose request fails gets an empty list, not null.
                return vendorsList;
            }

            return null;
        }

        public async Task<ResponseManager> EditVendor(UpdateVendorsDto model)
        {
            if (String.IsNullOrWhiteSpace(App.TokensDetails.Roles))
                return null;
            if (App.TokensDetails.Roles.Contains("ADMIN")
                || App.TokensDetails.Roles.Contains("SYSADMIN"))
            {
                // The PUT carries the vendor's Id in the query string and the full model in the
                // JSON body.
                using var client = new HttpClient();
                await App.CheckLoginStatus(client);
                var stringContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                using HttpResponseMessage httpResponse = await client.PutAsync("/api/Vendor/UpdateVendor?id=" + model.Id, stringContent);
                string data = httpResponse.Content.ReadAsStringAsync().Result;

                // Both branches overwrite the shared field, so a later non-admin call returns this
                // edit's outcome.
                if (httpResponse.IsSuccessStatusCode)
                    responseManager = JsonConvert.DeserializeObject<ResponseManager>(data);
                else
                    responseManager = new ResponseManager { IsSuccess = false, Message = data ?? "" };
            }

            return responseManager;
        }
        public async Task<VendorDto> VendorDetails(int Id)
        {
            // A new, empty vendor each call, so a non-admin or a failed request never gets one loaded
            // earlier.
            VendorDto vendor = new VendorDto();
            // Blank roles return null, unlike the empty vendor a non-admin gets, so callers see
            // three outcomes: null, empty or loaded.
            if (String.IsNullOrWhiteSpace(App.TokensDetails.Roles))
                return null;
            if (App.TokensDetails.Roles.Contains("ADMIN")
                || App.TokensDetails.Roles.Contains("SYSADMIN"))
            {
                using var client = new HttpClient();
                await App.CheckLoginStatus(client);
                using var httpResponse = await client.GetAsync("/api/Vendor/GetById?id=" + Id);
                if (httpResponse.IsSuccessStatusCode)
                {
                    string data = httpResponse.Content.ReadAsStringAsync().Result;

                    vendor = JsonConvert.DeserializeObject<VendorDto>(data);
                }
            }

            return vendor;
        }

        public async Task<bool> TurnP2pOnOff(string vendorName, bool status)
        {
            // Only blank roles are refused; unlike the other methods here, no ADMIN role is
            // checked.
            if (String.IsNullOrWhiteSpace(App.TokensDetails.Roles))
                return false;
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            // The name is URL-encoded and the bool is written by its ToString, so true gives
            // status=True. The PUT sends no body.
            using var httpResponse = await client.PutAsync($"/api/Vendor/TurnP2pOnOff?vendorUserName={WebUtility.UrlEncode(vendorName)}&status={status}", null);
            // The result is true only when the status is a success and the body parses as JSON
            // true. A failed status skips reading the body because && short-circuits.
            return (httpResponse.IsSuccessStatusCode
                && JsonConvert.DeserializeObject<bool>(httpResponse.Content.ReadAsStringAsync().Result));
        }
    }
}
