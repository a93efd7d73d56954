/*
 * Contract for paybill management: registering URLs through two versioned calls, querying
 * transaction status, and listing, fetching, editing and deleting paybills. A fetch takes an int
 * id while a delete takes a string.
 */
using Newtonsoft.Json;
using SharedModels;
using System.Net.Http.Json;
using System.Threading.Tasks;
using SharedModels.Mpesa;

namespace FenroRo.Services
{
    public interface IPaybillService
    {
        Task<ResponseManager> CreatePaybillRegUrlV1(AddPaybillDto modelDto);
        Task<ResponseManager> CreatePaybillRegUrlV2(AddPaybillDto modelDto);
        Task<ResponseManager> TransactionStatusQuery(TransactionStatusQueryDto modelDto);

        Task<List<DatailedPaybillDto>> Paybills();

        Task<DatailedPaybillDto> PaybillDetails(int Id);

        Task<ResponseManager> EditPaybill(UpdatePaybillDto model);

        Task<ResponseManager> DeletePaybill(string Id);
    }
}
