using System.Net.Http.Json;
using SharedModels;
using Newtonsoft.Json;
using SharedModels.ReportModel;
using System.Net.Mail;
using SharedModels.Mpesa.MpesaExpress;

namespace FenroRo.Services
{
    //This interface split account (KYC) oriented apis and responses from those
    //utilitarian apis for specific screenumbers or utilities like forgot password


    public interface IAccountService
    {
        /// <summary>
        /// Account methods return ResponseManager results, apart from the details, listing and
        /// summary queries.
        /// </summary>
        Task<ResponseManager> EditAccount(UpdateAccountDto model);
        Task<ResponseManager> AddFloat(PushRequest model);
        Task<ResponseManager> TransferTxn(TransferRequestDto transaction);
        Task<DetailedAccountDto> AccountDetails(string Id);
        Task<IEnumerable<DetailedAccountDto>> GetAllAccounts();
        Task<AccountNfloatSummaryDto> AccountNfloatSummary(AccountNfloatDto accountNfloatDto);
    }
}
