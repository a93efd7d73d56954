/*
 * Contract for transaction operations: search, detail lookup, deposits, transfers, retries, edits,
 * paged listing, float top-ups and reversals. Each operation returns a task.
 */
using SharedModels;

using System.Collections.Generic;
using System.Threading.Tasks;
using SharedModels.Mpesa.MpesaExpress;


namespace FenroRo.Services
{
    public interface ITransactionService
    {
        /// <summary>
        /// TransactionService caps this search at ten results, while SearchTxn sends the same query
        /// and returns the whole list.
        /// </summary>
        Task<IEnumerable<DetailedTransactionDto>> Search(SearchParam searchParam);

        Task<DetailedTransactionDto> GetTxnDetails(int id);

        Task<ResponseManager> AddTxn(TransactionRequestDto transaction);

        Task<ResponseManager> TransferTxn(TransferRequestDto transaction);

        Task<ResponseManager> RetryTxn(DetailedTransactionDto transaction);
        Task<ResponseManager> EditTxn(UpdateTransactionModelDto transaction);
        Task<List<DetailedTransactionDto>> GetAllTxn(RequestParams requestParams);
        Task<List<DetailedTransactionDto>> TxnsListAdmin(RequestParams requestParams, string select, string selected);
        Task<List<DetailedTransactionDto>> SearchTxn(SearchParam searchParam);
        Task<ResponseManager> AddFloat(PushRequest transaction);
        Task<ResponseManager> TransactionReversal(DetailedTransactionDto model);
    }
}
