/*
 * Client-side calls to the backend's transaction and payment endpoints. Each method makes its own
 * HttpClient, passes it to App.CheckLoginStatus before any request, sends JSON built with
 * Newtonsoft and reads the reply body as a string. On a failed status most methods return null,
 * but SearchTxn returns an empty list, GetAllTxn does not check the status, and AddFloat and
 * TransactionReversal build a failed ResponseManager. The paths are relative, and HttpClient
 * refuses a relative URI without a BaseAddress, so every request relies on that login check
 * configuring the client.
 */
using Newtonsoft.Json;
using SharedModels;
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using SharedModels.Mpesa.MpesaExpress;

namespace FenroRo.Services
{
    /// <summary>
    /// The only state is the responseManager field, and only AddFloat and TransactionReversal write
    /// it.
    /// </summary>
    public class TransactionService : ITransactionService
    {
        /// <summary>
        /// Shared across calls; a failed AddFloat or TransactionReversal answers with a new one, so no
        /// earlier call's success carries over.
        /// </summary>
        ResponseManager responseManager = new ResponseManager();
        public TransactionService() { }



        /// <summary>
        /// Queries by name and number, both URL-encoded, and keeps at most the first ten results,
        /// so 25 matches from the server yield 10. Take is lazy, so the cap is applied when the
        /// caller enumerates.
        /// </summary>
        public async Task<IEnumerable<DetailedTransactionDto>> Search(SearchParam searchParam)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            using var httpResponse = await client.GetAsync($"/api/Transaction/search?MName=" + WebUtility.UrlEncode(searchParam.MName) + "&MNumber=" + WebUtility.UrlEncode(searchParam.MNumber));
            if (httpResponse.IsSuccessStatusCode)
            {
                string data = httpResponse.Content.ReadAsStringAsync().Result;
                var transactions = JsonConvert.DeserializeObject<List<DetailedTransactionDto>>(data);

                return transactions.Take(10);
            }
            // A non-success status gives null rather than an empty sequence, so callers need a
            // null check.
            return null;
        }

        public async Task<DetailedTransactionDto> GetTxnDetails(int id)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            using HttpResponseMessage httpResponse = await client.GetAsync($"/api/Transaction/?" + id);
            // The id is appended after "?" with no parameter name, so id 42 requests
            // "/api/Transaction/?42". The body is read before the status check, but only a success
            // is deserialized.
            string data = httpResponse.Content.ReadAsStringAsync().Result;

            if (httpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DetailedTransactionDto>(data);
            }
            return null;
        }

        public async Task<ResponseManager> AddTxn(TransactionRequestDto transaction)
        {
            // Sets SourceMode on the caller's own request object before serializing, so the caller
            // sees Mobi there afterwards.
            transaction.SourceMode = SourceMode.Mobi;
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var stringContent = new StringContent(JsonConvert.SerializeObject(transaction), Encoding.UTF8, "application/json");
            using HttpResponseMessage httpResponse = await client.PostAsync($"/api/Transaction/deposit", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;

            if (httpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<ResponseManager>(data);
            }
            return null;

        }

        /// <summary>
        /// Posts the transfer request as JSON and returns the server's ResponseManager on success,
        /// null otherwise. Unlike AddTxn, it sets no source mode.
        /// </summary>
        public async Task<ResponseManager> TransferTxn(TransferRequestDto transaction)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var stringContent = new StringContent(JsonConvert.SerializeObject(transaction), Encoding.UTF8, "application/json");

            using HttpResponseMessage httpResponse = await client.PostAsync($"/api/Transaction/Transfer", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;

            if (httpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<ResponseManager>(data);
            }
            return null;
        }
        /// <summary>
        /// Sends the whole existing transaction record to the Retry endpoint; success returns the
        /// parsed ResponseManager and failure returns null.
        /// </summary>
        public async Task<ResponseManager> RetryTxn(DetailedTransactionDto transaction)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var stringContent = new StringContent(JsonConvert.SerializeObject(transaction), Encoding.UTF8, "application/json");

            using HttpResponseMessage httpResponse = await client.PostAsync($"/api/Transaction/Retry", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;


            if (httpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<ResponseManager>(data);
            }
            return null;
        }

        /// <summary>
        /// PUTs to a path ending in the transaction's Id, so Id 7 goes to "/api/Transaction/7".
        /// </summary>
        public async Task<ResponseManager> EditTxn(UpdateTransactionModelDto transaction)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var stringContent = new StringContent(JsonConvert.SerializeObject(transaction), Encoding.UTF8, "application/json");
            using HttpResponseMessage httpResponse = await client.PutAsync($"/api/Transaction/" + transaction.Id, stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;


            // The success body is not parsed: it becomes the Message of a new ResponseManager
            // marked IsSuccess true. Failure returns null.
            return httpResponse.IsSuccessStatusCode ? (new ResponseManager { IsSuccess = true, Message = data }) : null;
        }

        public async Task<List<DetailedTransactionDto>> GetAllTxn(RequestParams requestParams)
        {
            // A PageSize of 0 counts as unset and is replaced by 50 on the caller's object, so
            // reusing the same RequestParams keeps 50.
            if (requestParams.PageSize == 0)
            {
                requestParams.PageSize = 50;
            }

            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            // Text filters are URL-encoded while the other values go in with their default string
            // form. Dates use the yyyy-MM-ddTHH:mm pattern, so seconds are dropped.
            using var httpResponse = await client.GetAsync($"/api/Transaction/MobiAppGetAllTransactionsPagedSorted?" +
                $"PageNumber={requestParams.PageNumber}" +
                $"&PageSize={requestParams.PageSize}" +
                $"&Status={requestParams.Status}" +
                $"&transactionType={requestParams.TransactionType}" +
                $"&Provider={requestParams.Provider}" +
                $"&Service={requestParams.Service}" +
                $"&DateFrom={requestParams.DateFrom.ToString("yyyy-MM-ddTHH:mm")}" +
                $"&DateTo={requestParams.DateTo.ToString("yyyy-MM-ddTHH:mm")}" +
                $"&Name={WebUtility.UrlEncode(requestParams.Name)}" +
                $"&AccountNo={WebUtility.UrlEncode(requestParams.AccountNo)}" +
                $"&Ref={WebUtility.UrlEncode(requestParams.Ref)}" +
                $"&Paybill={WebUtility.UrlEncode(requestParams.Paybill)}");
            // There is no status check here: whatever body comes back is deserialized as a
            // transaction list.
            string data = httpResponse.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<List<DetailedTransactionDto>>(data);
        }

        public async Task<List<DetailedTransactionDto>> TxnsListAdmin(RequestParams requestParams, string select, string selected)
        {
            // Delegates to GetAllTxn, so it shares that method's page-size default and query.
            return await GetAllTxn(requestParams);
        }

        /// <summary>
        /// Sends the same name and number query as Search to the path spelled with a capital S, but
        /// returns the full list rather than ten.
        /// </summary>
        public async Task<List<DetailedTransactionDto>> SearchTxn(SearchParam searchParam)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            // Starting from an empty list means a failed request yields an empty list, not null.
            List<DetailedTransactionDto> transactionlist = new();
            using var httpResponse = await client.GetAsync($"/api/Transaction/Search?MName=" + WebUtility.UrlEncode(searchParam.MName) + "&MNumber=" + WebUtility.UrlEncode(searchParam.MNumber));
            if (httpResponse.IsSuccessStatusCode)
            {
                string data = httpResponse.Content.ReadAsStringAsync().Result;

                transactionlist = JsonConvert.DeserializeObject<List<DetailedTransactionDto>>(data);
            }

            return transactionlist;
        }


        /// <summary>
        /// Posts the PushRequest to the payment endpoint; both success and failure write the shared
        /// responseManager field before returning it.
        /// </summary>
        public async Task<ResponseManager> AddFloat(PushRequest transaction)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var stringContent = new StringContent(JsonConvert.SerializeObject(transaction), Encoding.UTF8, "application/json");
            using HttpResponseMessage httpResponse = await client.PostAsync($"/api/Payment/MakePaymentMExpress", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;
            // The body is parsed before the status check, so an error body that is not JSON throws
            // here.
            responseManager = JsonConvert.DeserializeObject<ResponseManager>(data);
            if (httpResponse.IsSuccessStatusCode)
            {
                // Success parses the same body again and returns the server's ResponseManager as
                // sent.
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(data);
                return responseManager;
            }
            // On failure a new answer carries the raw response body as its Message.
            responseManager = new ResponseManager { IsSuccess = false, Message = data };
            return responseManager;
        }

        public async Task<ResponseManager> TransactionReversal(DetailedTransactionDto model)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var stringContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

            using HttpResponseMessage httpResponse = await client.PostAsync($"/api/Transaction/TransactionReversal", stringContent);
            string data = httpResponse.Content.ReadAsStringAsync().Result;
            if (httpResponse.IsSuccessStatusCode)
            {
                responseManager = JsonConvert.DeserializeObject<ResponseManager>(data);
                // A null Message from the server becomes an empty string, so on success callers
                // can use Message without a null check.
                responseManager.Message = responseManager.Message ?? "";
            }
            else
            {
                // On failure a new answer's Message holds the HttpResponseMessage description, not the
                // response body.
                responseManager = new ResponseManager { IsSuccess = false, Message = $"{httpResponse}" };
            }
            return responseManager;
        }

    }
}
