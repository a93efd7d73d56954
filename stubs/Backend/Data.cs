// The server stand-in's data: loaded from a seed file and kept in memory.
using System.Text.Json;
using SharedModels;
using SharedModels.Announcements;
using SharedModels.ReportModel;
using SharedModels.Vendor;

namespace FenroRo.Backend;

public class User : DetailedUserDto
{
    public string Password { get; set; }
    public List<string> Roles { get; set; } = new();
}

public class Account : DetailedAccountDto
{
    public string UserId { get; set; }
}

public class Vendor : VendorDto
{
    /// The P2P user who runs this vendor's P2P float, if any.
    public string UserName { get; set; }
    public bool P2pOn { get; set; }
}

public class Txn : DetailedTransactionDto
{
    public string UserId { get; set; }
    public string Paybill { get; set; }
    public Provider Provider { get; set; }
    public Service Service { get; set; }
    public TransactionType TransactionType { get; set; }
    /// Seed only: the date is this many days before today, at the seed's time of day.
    public double? DaysAgo { get; set; }
}

/// A float loan given from an account to a debtor.
public class Loan : LoanItemDto
{
    public string Account { get; set; }
    public decimal Outstanding { get; set; }
    /// Seed only: opened this many days before today; none when the opening date is missing.
    public int? DaysAgo { get; set; }
}

public class Data
{
    public string JwtKey { get; set; }
    public int TokenMinutes { get; set; } = 600;
    public string MinAppVersion { get; set; }
    public string UpdateLink { get; set; }
    public List<User> Users { get; set; } = new();
    public List<Account> Accounts { get; set; } = new();
    public List<DatailedPaybillDto> Paybills { get; set; } = new();
    public List<Vendor> Vendors { get; set; } = new();
    public List<AnnouncementDto> Announcements { get; set; } = new();
    public List<Txn> Transactions { get; set; } = new();
    public List<Loan> Loans { get; set; } = new();

    // What the server records instead of sending: M-Pesa pushes and password-reset e-mails.
    public List<SharedModels.Mpesa.MpesaExpress.PushRequest> PushRequests { get; } = new();
    public List<string> ResetRequests { get; } = new();

    public static Data Load(string file)
    {
        var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(file), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        foreach (var t in data.Transactions.Where(t => t.DaysAgo != null))
            t.Date = t.IntOn = t.UpdateOn = DateTime.Today.AddDays(-t.DaysAgo!.Value).Add(t.Date.TimeOfDay);
        foreach (var l in data.Loans)
            l.StartDate = l.DaysAgo == null ? null : DateTime.Today.AddDays(-l.DaysAgo.Value);
        return data;
    }
}
