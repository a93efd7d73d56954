/*
 * Wraps the account, transfer and payment endpoints of a web API for the app's view models. Each
 * method creates its own HttpClient and awaits App.CheckLoginStatus on it before sending. The
 * request paths are relative, so the client must have a base address by then, and nothing else
 * here sets one. Request bodies are serialized with Newtonsoft.Json as UTF-8 JSON, and replies are
 * deserialized the same way. On a non-success status, some methods return null, some return an
 * empty DTO and some return a failure ResponseManager.
 */
using Newtonsoft.Json;
using SharedModels;
using SharedModels.ReportModel;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
namespace FenroRo.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// One instance is shared by every call on this service; a failed AddFloat or EditAccount
        /// answers with a new one, so no earlier call's success carries over.
        /// </summary>
        ResponseManager responseManager = new ResponseManager();

        public AccountService()
        {
        }

        /// <summary>
        /// Reads the body only on a success status and deserializes it as a list. Any other status
        /// returns null, not an empty list, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<DetailedAccountDto>> GetAllAccounts()
        {
            using HttpClient client = new();
            await App.CheckLoginStatus(client);

            List<DetailedAccountDto> accounts = new List<DetailedAccountDto>();

            // No paging or sorting values are sent in the query string.
            using (HttpResponseMessage response = await client.GetAsync("/api/Account/GetAllAccountPagedSorted"))
            {
                if (response.IsSuccessStatusCode)
                {
                    string jsonResponse = response.Content.ReadAsStringAsync().Result;
                    accounts = JsonConvert.DeserializeObject<List<DetailedAccountDto>>(jsonResponse);
                    return accounts;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the server's ResponseManager on a success status and null otherwise. The body is
        /// read before the status is checked, but it is only used on success.
        /// </summary>
        public async Task<ResponseManager> TransferTxn(TransferRequestDto transaction)
        {
            using HttpClient client = new();

            await App.CheckLoginStatus(client);
                
            var bodyJson = new StringContent(
                    JsonConvert.SerializeObject(transaction),
                    Encoding.UTF8,
                    "application/json");

            using (HttpResponseMessage response = await client.PostAsync("/api/Transaction/Transfer", bodyJson))
            {
                string apiCallResponse = response.Content.ReadAsStringAsync().Result;

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<ResponseManager>(apiCallResponse);
                }
            }
            return null;
        }
		/// <summary>
		/// On success it keeps the server's IsSuccess and other fields but replaces Message with a
		/// fixed prompt. On failure the raw response body is appended to "Push request Failed, ".
		/// </summary>
		public async Task<ResponseManager> AddFloat(SharedModels.Mpesa.MpesaExpress.PushRequest model)
		{
            using HttpClient client = new();

            await App.CheckLoginStatus(client);

			var bodyJson = new StringContent(
				JsonConvert.SerializeObject(model),
				Encoding.UTF8,
				"application/json");

			using (HttpResponseMessage response = await client.PostAsync("/api/Payment/MakePaymentMExpress", bodyJson))
			{
				string apiCallResponse = response.Content.ReadAsStringAsync().Result;

				if (response.IsSuccessStatusCode)
				{
					responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiCallResponse);
					responseManager.Message = "Push request sent successfully, kindly check your phone for a pop up message";
				}
				else
					responseManager = new ResponseManager { IsSuccess = false, Message = "Push request Failed, " + apiCallResponse };

                return responseManager;
			}
		}

		/// <summary>
		/// Same pattern as AddFloat, but it uses PUT and keeps the server's own Message on success.
		/// </summary>
		public async Task<ResponseManager> EditAccount(UpdateAccountDto model)
		{
			using HttpClient client = new();
			await App.CheckLoginStatus(client);

			var bodyJson = new StringContent(
				JsonConvert.SerializeObject(model),
				Encoding.UTF8,
				"application/json");

			using (HttpResponseMessage response = await client.PutAsync("/api/Account/UpdateAccount", bodyJson))
			{
				string apiCallResponse = response.Content.ReadAsStringAsync().Result;

				if (response.IsSuccessStatusCode)
				{
					responseManager = JsonConvert.DeserializeObject<ResponseManager>(apiCallResponse);
				}
				else
					responseManager = new ResponseManager { IsSuccess = false, Message = "Account update Failed, " + apiCallResponse };
				return responseManager;
			}
		}

		/// <summary>
		/// Never returns null for a failed status. It returns the default-constructed
		/// DetailedAccountDto from the line below, so a failure shows up as an empty account.
		/// </summary>
		public async Task<DetailedAccountDto> AccountDetails(string Id)
        {
			using HttpClient client = new();
			await App.CheckLoginStatus(client);

			DetailedAccountDto account = new();

			using (HttpResponseMessage response = await client.GetAsync("/api/Account/GetAccountById" + $"?Id={Id}"))
			{
				if (response.IsSuccessStatusCode)
				{
					string apiRespone = response.Content.ReadAsStringAsync().Result;
					account = JsonConvert.DeserializeObject<DetailedAccountDto>(apiRespone);
				}
				return account;
			}
		}
		/// <summary>
		/// Starts from an empty summary, so a non-success status returns that blank object rather
		/// than null.
		/// </summary>
		public async Task<AccountNfloatSummaryDto> AccountNfloatSummary(AccountNfloatDto accountNfloatDto)
		{
			AccountNfloatSummaryDto accountNfloatSummary = new AccountNfloatSummaryDto();
			using HttpClient client = new();
			await App.CheckLoginStatus(client);

			var bodyJson = new StringContent(
				JsonConvert.SerializeObject(accountNfloatDto),
				Encoding.UTF8,
				"application/json");

			using (HttpResponseMessage response = await client.PostAsync("/api/Account/AccountNfloatSummary", bodyJson))
			{
				string apiCallResponse = response.Content.ReadAsStringAsync().Result;

				if (response.IsSuccessStatusCode)
				{
					accountNfloatSummary = JsonConvert.DeserializeObject<AccountNfloatSummaryDto>(apiCallResponse);
				}
				return accountNfloatSummary;
			}
		}
	}
}
