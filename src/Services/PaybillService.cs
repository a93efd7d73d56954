/*
 * Lists, reads, updates and deletes paybills through the backend's Paybill endpoints, and posts
 * URL registrations and transaction status queries to its Payment endpoints. Each method makes a
 * fresh HttpClient and runs App.CheckLoginStatus on it before sending. The write calls read the
 * reply body before checking the status, then return either the server's ResponseManager or a new
 * failed one whose Message carries that body.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using SharedModels;
using SharedModels.Mpesa;
using System.Text;

namespace FenroRo.Services
{
    /// <summary>
    /// Wraps the paybill management and payment endpoints. The injected configuration and logger
    /// are not stored. The responseManager field persists between calls on the same instance; a
    /// failed call answers with a new one.
    /// </summary>
    public class PaybillService : IPaybillService
    {
        ResponseManager responseManager = new ResponseManager();

        public PaybillService(IConfiguration configuration, ILogger<PaybillService> logger)
        {

        }

        /// <summary>
        /// A non-2xx reply returns an empty list, not null.
        /// </summary>
        public async Task<List<DatailedPaybillDto>> Paybills()
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var paybills = new List<DatailedPaybillDto>();
            using HttpResponseMessage response = await client.GetAsync($"/api/Paybill/GetAllPaybillPagedSorted");
            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                paybills = JsonConvert.DeserializeObject<List<DatailedPaybillDto>>(apiResponse);
            }
            return paybills;
        }

        /// <summary>
        /// On failure this returns an empty paybill, never one fetched by an earlier lookup.
        /// </summary>
        public async Task<DatailedPaybillDto> PaybillDetails(int Id)
        {
            DatailedPaybillDto paybill = new DatailedPaybillDto();
            using var client = new HttpClient();
            // Id is concatenated into the query; for example, Id 7 requests
            // "/api/Paybill/GetById?Id=7".
            await App.CheckLoginStatus(client);

            using HttpResponseMessage response = await client.GetAsync($"/api/Paybill/GetById?Id=" + Id);
            if (response.IsSuccessStatusCode)
            {
                var apiResponse = response.Content.ReadAsStringAsync().Result;
                paybill = JsonConvert.DeserializeObject<DatailedPaybillDto>(apiResponse);
            }
            return paybill;
        }
        public async Task<ResponseManager> EditPaybill(UpdatePaybillDto model)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            // The id travels both in the query string and inside the serialized body.
            var httpContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PutAsync($"/api/Paybill/UpdatePaybill?id=" + model.Id, httpContent);
            var apiResonse = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResonse);

            }
            else
            {
                // Only this method prefixes its failure message; the other write calls in this
                // class use the raw reply body as the message.
                responseManager = new ResponseManager { IsSuccess = false, Message = "paybill update Failed, " + apiResonse };
            }

            return responseManager;
        }


        //create new paybill 
        public async Task<ResponseManager> CreatePaybillRegUrlV1(AddPaybillDto modelDto)
        {
            // Posts the same AddPaybillDto as CreatePaybillRegUrlV2; the two differ only in the
            // endpoint path, register-urls here and register-urlsV2 there.
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var httpContent = new StringContent(JsonConvert.SerializeObject(modelDto), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync($"/api/Payment/register-urls", httpContent);
           
            var apiResonse = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResonse);
            }
            else
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = apiResonse };
            }
            return responseManager;
        }

        public async Task<ResponseManager> CreatePaybillRegUrlV2(AddPaybillDto modelDto)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var httpContent = new StringContent(JsonConvert.SerializeObject(modelDto), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync($"/api/Payment/register-urlsV2", httpContent);
            
            var apiResonse = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResonse);
            }
            else
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = apiResonse };
            }
            return responseManager;
        }

        //for paybill or till
        public async Task<ResponseManager> TransactionStatusQuery(TransactionStatusQueryDto modelDto)
        {
            // The outcome comes back as a ResponseManager, the same shape as the write calls,
            // rather than as a dedicated result type.
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var httpContent = new StringContent(JsonConvert.SerializeObject(modelDto), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync($"/api/Payment/TransactionStatus", httpContent);
            
            var apiResonse = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResonse);
            }
            else
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = apiResonse };
            }
            return responseManager;
        }

        //delete paybill
        public async Task<ResponseManager> DeletePaybill(string Id)
        {
            // Id forms the last path segment, so "12" sends DELETE "/api/Paybill/12".
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            using HttpResponseMessage response = await client.DeleteAsync($"/api/Paybill/" + Id);
         
            var apiResonse = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // A 2xx reply with an empty body deserializes to null, and that null is what the
                // caller receives.
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiResonse);
            }
            else
            {
                responseManager = new ResponseManager { IsSuccess = false, Message = apiResonse };
            }
            return responseManager;
        }

    }
}
