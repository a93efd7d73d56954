namespace SharedModels;

public class DetailedTransactionDto
{
    public int Id { get; set; }
    public string TransactionId { get; set; }
    public DateTime Date { get; set; }
    public DateTime IntOn { get; set; }
    public DateTime UpdateOn { get; set; }
    public string MName { get; set; }
    public string MNumber { get; set; }
    public string DestinationAccount { get; set; }
    public string DestinationName { get; set; }
    public decimal Amount { get; set; }
    public TransStatus Status { get; set; }
    public string ExtRef { get; set; }
    public string MsgLog { get; set; }
    public string OnErrorMsgLog { get; set; }
}

public class UpdateTransactionModelDto
{
    public int Id { get; set; }
    public string DestinationAccount { get; set; }
    public string ExtRef { get; set; }
    public TransStatus Status { get; set; }
    public string MsgLog { get; set; }
    public string OnErrorMsgLog { get; set; }
    public DateTime UpdateOn { get; set; }
}

public class TransactionRequestDto
{
    /// <summary>
    /// SourceMode has one member, Mobi, so an unset value already means Mobi.
    /// </summary>
    public SourceMode SourceMode { get; set; }
    public string Mpaybillno { get; set; }
    public string AccountNumber { get; set; }
    public decimal Amount { get; set; }
    public string Mref { get; set; }
    public string MNumber { get; set; }
    public string MName { get; set; }
    public DateTime IntOn { get; set; }
    public string UserId { get; set; }
}

public class TransferRequestDto
{
    public string SourceAccount { get; set; }
    public string DestinationAccount { get; set; }
    public decimal Amount { get; set; }
}

public class RequestParams
{
    /// <summary>
    /// PageNumber and PageSize are zero when unset, so whoever pages must pick a base and a size.
    /// </summary>
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    /// <summary>
    /// The filters are nullable so that null leaves one unset. A plain enum would default to its
    /// first member: Complete, Deposit, Safaricom, All or Date.
    /// </summary>
    public TransStatus? Status { get; set; }
    public TransactionType? TransactionType { get; set; }
    public Provider? Provider { get; set; }
    public Service? Service { get; set; }
    public GroupBy? GroupBy { get; set; }
    /// <summary>
    /// The dates are not nullable, so an unset one is DateTime.MinValue.
    /// </summary>
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public string Name { get; set; }
    public string AccountNo { get; set; }
    public string Ref { get; set; }
    public string Paybill { get; set; }
}

public class SearchParam
{
    public string MName { get; set; }
    public string MNumber { get; set; }
}

public class DetailedAccountDto
{
    public string AccountName { get; set; }
    public decimal Balance { get; set; }
}

public class UpdateAccountDto
{
    public string AccountName { get; set; }
}

public class DatailedPaybillDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string PaybillNo { get; set; }
    public decimal PaybillBalance { get; set; }
    public string ApiUser { get; set; }
    public string ApiPass { get; set; }
    public string RefereeUserId { get; set; }
    public string AccountId { get; set; }
    public decimal ReferalAirtelComm { get; set; }
    public decimal ReferalTelkomComm { get; set; }
    public decimal ReferalSafcomComm { get; set; }
    public bool iSAlwaysHappyHour { get; set; }
    public int HappyHourTime { get; set; }
    public decimal HappyHourDiscount { get; set; }
}

/// <summary>
/// Adds no members, so an update sends every field of DatailedPaybillDto, ApiUser and ApiPass
/// included.
/// </summary>
public class UpdatePaybillDto : DatailedPaybillDto { }

public class SendSmsDto
{
    public string To { get; set; }
    public string Msg { get; set; }
    public Service Service { get; set; }
    public string Paybill { get; set; }
    public string Name { get; set; }
    public string CustomersList { get; set; }
}
