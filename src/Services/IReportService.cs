/*
 * Contract for report queries: two sales-report lists driven by RequestParams, and a balance sheet
 * that takes a user id and a bearer token as arguments.
 */
using System.Net.Http.Json;
using Newtonsoft.Json;
using SharedModels;
using SharedModels.ReportModel;

namespace FenroRo.Services
{
    public interface IReportService
    {
        Task<List<ReportDto>> SalesSumAdmin(RequestParams requestParams);

        Task<List<ReportDto>> SalesSummary(RequestParams requestParams);
        Task<BalanceSheetDto> BalanceSheetDto(BalanceSheetParam balanceSheetParam, string userId, string bearerToken);
    }
}
