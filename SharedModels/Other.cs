namespace SharedModels.MobiApp
{
    /// <summary>
    /// IsActivated is false and TimetoSync is zero when the sender leaves them out.
    /// </summary>
    public class MpesaSyncDto
    {
        public string Paybill { get; set; }
        public string Paybill2 { get; set; }
        public int TimetoSync { get; set; }
        public string UserId { get; set; }
        public bool IsActivated { get; set; }
    }
}

namespace SharedModels.Mpesa
{
    public class AddPaybillDto { }

    public class TransactionStatusQueryDto
    {
        public string Paybill { get; set; }
        public string TransId { get; set; }
        public string AccNo { get; set; }
    }
}

namespace SharedModels.Mpesa.MpesaExpress
{
    public class PushRequest
    {
        /// <summary>
        /// The amount travels as text, so the receiver must parse it and settle the number format.
        /// </summary>
        public string Amount { get; set; }
        public string AccountReference { get; set; }
        public string PhoneNumber { get; set; }
    }
}

namespace SharedModels.ReportModel
{
    public class ReportDto
    {
        public string Grp { get; set; }
        public int Count { get; set; }
        public decimal Amount { get; set; }
        public decimal Comm { get; set; }
        public decimal Profit { get; set; }
    }

    public class CustomerSalesSummaryDto
    {
        public string Grp { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public decimal Amount { get; set; }
    }

    public class CustomerAcquisitionReportDto { }

    public class BalanceSheetParam
    {
        public decimal BankBal { get; set; }
        public string Username { get; set; }
    }

    public class BalanceSheetDto { }

    public class AccountNfloatDto
    {
        public string UserName { get; set; }
        /// <summary>
        /// Both dates are plain strings, so their format is whatever the sender writes; nothing
        /// here checks it.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }

    public class AccountNfloatSummaryDto
    {
        public string UserName { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so a payload that omits one still gives a list
        /// that can be enumerated.
        /// </summary>
        public List<LoanItemDto> MissingOpeningDateLoanItems { get; set; } = new();
        public List<LoanItemDto> CurrentAllDueLoanItems { get; set; } = new();
    }

    public class LoanItemDto
    {
        public DebitorDto Debitor { get; set; }
        /// The loan's opening date; none when it is missing.
        public DateTime? StartDate { get; set; }
    }

    public class DebitorDto
    {
        public string Name { get; set; }
        public string Telephone { get; set; }
    }
}

namespace SharedModels.Customer
{
    public class CustomerDto { }

    public class DistinctCustomerDto
    {
        /// <summary>
        /// Service and Status are not nullable, so an unset value is their first member: All and
        /// Complete.
        /// </summary>
        public SharedModels.Service Service { get; set; }
        public SharedModels.TransStatus Status { get; set; }
        public string Paybill { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Name { get; set; }
    }
}

namespace SharedModels.ViewModels
{
    public class CustomersDtoVM
    {
        public List<SharedModels.Customer.CustomerDto> CustomersDto { get; set; }
        public string Customers { get; set; }
        public string Paybill { get; set; }
        public SharedModels.Service Service { get; set; }
    }
}

namespace SharedModels.Announcements
{
    public class AnnouncementDto
    {
        public int Id { get; set; }
        public string Content { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}

namespace SharedModels.Vendor
{
    public class VendorDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Balance { get; set; }
        public decimal AccBalThreshold { get; set; }
        public DateTime UpdatedOn { get; set; }
        public int Duration { get; set; }
        public int Interval { get; set; }
        public decimal VendorAirtelComm { get; set; }
        public decimal VendorTelkomComm { get; set; }
        public decimal VendorSafaricomComm { get; set; }
        public bool IsAirtelActive { get; set; }
        public bool IsTelkomActive { get; set; }
        public bool IsSafaricomActive { get; set; }
        public string PhoneNoMssidnUserNamer { get; set; }
        public string PasswordPin { get; set; }
        public string PretupsExtCode { get; set; }
        public string PretupsExtnwCode { get; set; }
        public string AccessKey { get; set; }
        public string Url { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
        public int ConfirmDuration { get; set; }
        public int TxnCount { get; set; }
        public bool IsAutoRetry { get; set; }
        public bool IsEnable { get; set; }
    }

    /// <summary>
    /// Adds no members, so an update carries every VendorDto field, the balance and credentials
    /// included.
    /// </summary>
    public class UpdateVendorsDto : VendorDto { }
}
