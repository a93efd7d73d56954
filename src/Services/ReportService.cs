using Newtonsoft.Json;
using SharedModels;
using SharedModels.ReportModel;
using System.Globalization;
using System.Net;
using System.Net.Http.Json;

namespace FenroRo.Services
{
    public class ReportService : IReportService

    {
        public ReportService()
        {
           
        }
        public async Task<List<ReportDto>> SalesSummary(RequestParams requestParams)
        {
            if (requestParams.PageSize == 0)
            {
                requestParams.PageSize = 100;
            }
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var reportList = new List<ReportDto>();
            using HttpResponseMessage response = await client.GetAsync($"/api/Report/SalesSummary?PageNumber=1&PageSize={requestParams.PageSize}&Status={requestParams.Status}&transactionType={requestParams.TransactionType}&Provider={requestParams.Provider}&Service={requestParams.Service}&DateFrom={requestParams.DateFrom.ToString("yyyy-MM-ddTHH:mm")}&DateTo={requestParams.DateTo.ToString("yyyy-MM-ddTHH:mm")}&Name={WebUtility.UrlEncode(requestParams.Name)}&AccountNo={WebUtility.UrlEncode(requestParams.AccountNo)}&Ref={WebUtility.UrlEncode(requestParams.Ref)}&Paybill={WebUtility.UrlEncode(requestParams.Paybill)}&GroupBy={requestParams.GroupBy}");
            if (response.IsSuccessStatusCode)
            {
                var summaryResponse = response.Content.ReadAsStringAsync().Result;
                reportList = JsonConvert.DeserializeObject<List<ReportDto>>(summaryResponse);
                
            }
            return reportList;
        }
        public async Task<List<ReportDto>> SalesSumAdmin(RequestParams requestParams)
        {
            if (requestParams.PageSize == 0)
            {
                requestParams.PageSize = 100;
            }
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var reportList = new List<ReportDto>();
            using HttpResponseMessage response = await client.GetAsync($"/api/Report/SalesSummaryAdmin?PageNumber=1&PageSize={requestParams.PageSize}&Status={requestParams.Status}&transactionType={requestParams.TransactionType}&Provider={requestParams.Provider}&Service={requestParams.Service}&DateFrom={requestParams.DateFrom.ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture)}&DateTo={requestParams.DateTo.ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture)}&Name={WebUtility.UrlEncode(requestParams.Name)}&AccountNo={WebUtility.UrlEncode(requestParams.AccountNo)}&Ref={WebUtility.UrlEncode(requestParams.Ref)}&Paybill={WebUtility.UrlEncode(requestParams.Paybill)}&GroupBy={requestParams.GroupBy}");
            if (response.IsSuccessStatusCode)
            {
                var summaryResponse = response.Content.ReadAsStringAsync().Result;
                reportList = JsonConvert.DeserializeObject<List<ReportDto>>(summaryResponse);

            }
            return reportList;
        }
        public async Task<BalanceSheetDto> BalanceSheetDto(BalanceSheetParam balanceSheetParam, string userId, string bearerToken)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            var balanceSheet = new BalanceSheetDto();
            using HttpResponseMessage response = await client.GetAsync($"{App.url}/api/Report/BalanceSheet?BankBal={balanceSheetParam.BankBal}&Username={balanceSheetParam.Username}");
            if (response.IsSuccessStatusCode)
            {
                var summaryResponse = response.Content.ReadAsStringAsync().Result;
                balanceSheet = JsonConvert.DeserializeObject<BalanceSheetDto>(summaryResponse);

            }
            return balanceSheet;
        }
        
    }

}
