// The server stand-in's routes: only those the app's jobs call. Every answer is computed from the
// data and the request; a missing or bad bearer gets 401, a caller without the role 403.
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using SharedModels;
using SharedModels.Announcements;
using SharedModels.Mpesa;
using SharedModels.Mpesa.MpesaExpress;
using SharedModels.ReportModel;
using SharedModels.Vendor;

namespace FenroRo.Backend;

public static class Server
{
    public static WebApplication Create(Data data, string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(data.JwtKey));
        var gate = new object();

        // The caller from the bearer token, or null when there is none or it does not validate.
        User? Caller(HttpContext http)
        {
            var header = http.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) return null;
            try
            {
                var principal = new JwtSecurityTokenHandler().ValidateToken(header[7..], new TokenValidationParameters
                {
                    ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = key, ClockSkew = TimeSpan.Zero,
                }, out _);
                var id = principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;
                return data.Users.FirstOrDefault(u => u.Id == id);
            }
            catch (Exception) { return null; }
        }
        static bool IsAdmin(User u) => u.Roles.Any(r => r.ToUpperInvariant().Contains("ADMIN"));
        static bool Has(User u, string role) => u.Roles.Any(r => r.Equals(role, StringComparison.OrdinalIgnoreCase));
        static string Q(HttpContext http, string name) => http.Request.Query[name].ToString();
        static ResponseManager Answer(bool ok, string message) => new() { IsSuccess = ok, Message = message };

        // Runs a handler for a signed-in caller (an admin where admin is set), under the data lock.
        RequestDelegate Signed(Func<HttpContext, User, Task<IResult>> handler, bool admin = false) => async http =>
        {
            IResult result;
            var user = Caller(http);
            if (user == null) result = Results.Unauthorized();
            else if (admin && !IsAdmin(user)) result = Results.StatusCode(403);
            else
            {
                var task = Task.FromResult<IResult>(null!);
                lock (gate) task = handler(http, user);
                result = await task;
            }
            await result.ExecuteAsync(http);
        };
        static async Task<T> Body<T>(HttpContext http) => (await http.Request.ReadFromJsonAsync<T>())!;
        RequestDelegate Read<T>(Func<HttpContext, User, T, IResult> handler, bool admin = false) =>
            async http =>
            {
                T body;
                try { body = await Body<T>(http); }
                catch (Exception e) { await Results.BadRequest(e.Message).ExecuteAsync(http); return; }
                await Signed((h, u) => Task.FromResult(handler(h, u, body)), admin)(http);
            };
        RequestDelegate Get(Func<HttpContext, User, IResult> handler, bool admin = false) =>
            Signed((h, u) => Task.FromResult(handler(h, u)), admin);

        string Token(User user, DateTime expires) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: user.Roles.Select(r => new Claim(ClaimTypes.Role, r))
                .Append(new Claim(ClaimTypes.NameIdentifier, user.Id)).Append(new Claim(ClaimTypes.Name, user.UserName)),
            notBefore: DateTime.UtcNow.AddMinutes(-1), expires: expires.ToUniversalTime(),
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256)));
        IEnumerable<Txn> Visible(User u) => data.Transactions.Where(t => IsAdmin(u) || t.UserId == u.Id);
        Txn NewTxn(User u, TransactionRequestDto r, TransStatus status) => new()
        {
            Id = data.Transactions.Count == 0 ? 1 : data.Transactions.Max(t => t.Id) + 1,
            TransactionId = r.Mref, Date = DateTime.Now, IntOn = r.IntOn == default ? DateTime.Now : r.IntOn, UpdateOn = DateTime.Now,
            MName = r.MName, MNumber = r.MNumber, DestinationAccount = r.AccountNumber, Amount = r.Amount, Status = status,
            UserId = string.IsNullOrEmpty(r.UserId) ? u.Id : r.UserId, Paybill = r.Mpaybillno, TransactionType = TransactionType.Deposit,
        };

        // ---- session --------------------------------------------------------------------------
        app.MapPost("/api/Auth/login", async http =>
        {
            var login = await Body<LoginUserDto>(http);
            object answer;
            lock (gate)
            {
                var user = data.Users.FirstOrDefault(u => u.UserName.Equals(login.User, StringComparison.OrdinalIgnoreCase));
                if (!Version.TryParse(login.AppVersion, out var version) || version < Version.Parse(data.MinAppVersion))
                    answer = Answer(false, $"App UPDATE REQUIRED: version {data.MinAppVersion} or later is needed, get it at {data.UpdateLink}");
                else if (user == null || user.Password != login.Password)
                    answer = Answer(false, "Invalid user name or password");
                else if (!user.IsActive)
                    answer = Answer(false, $"User {user.UserName} is not active");
                else
                {
                    var expires = DateTime.Now.AddMinutes(data.TokenMinutes);
                    answer = new ResponseTokenDto
                    {
                        UserName = user.UserName, AccessToken = Token(user, expires), RefreshToken = Guid.NewGuid().ToString("N"),
                        AccessTokenExpiryDate = expires, RefreshTokenExpiryDate = expires.AddDays(7),
                    };
                }
            }
            await http.Response.WriteAsJsonAsync(answer, answer.GetType());
        });
        app.MapPost("/api/Auth/ForgetPassword", async http =>
        {
            var email = await Body<string>(http);
            ResponseManager answer;
            lock (gate)
            {
                if (data.Users.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
                {
                    data.ResetRequests.Add(email);
                    answer = Answer(true, $"Password reset sent to {email}");
                }
                else answer = Answer(false, $"No user has the e-mail {email}");
            }
            await http.Response.WriteAsJsonAsync(answer);
        });
        app.MapPost("/api/Auth/register", async http =>
        {
            var form = await Body<RegisterDto>(http);
            ResponseManager answer;
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(form.Username) || string.IsNullOrWhiteSpace(form.Password))
                    answer = Answer(false, "User name and password are required");
                else if (data.Users.Any(u => u.UserName.Equals(form.Username, StringComparison.OrdinalIgnoreCase)))
                    answer = Answer(false, $"User name {form.Username} is already taken");
                else
                {
                    data.Users.Add(new User
                    {
                        Id = Guid.NewGuid().ToString(), UserName = form.Username, Password = form.Password, Email = form.Email,
                        PhoneNumber = form.Phone, FirstName = form.FirstName, LastName = form.LastName, IsActive = true,
                        IsReseller = form.Roles?.Contains("Reseller") == true, Roles = form.Roles?.ToList() ?? new(),
                    });
                    answer = Answer(true, $"User {form.Username} registered");
                }
            }
            await http.Response.WriteAsJsonAsync(answer);
        });
        app.MapGet("/api/Auth/GetAllUser", Get((h, u) => Results.Json(data.Users.Select(x => (DetailedUserDto)x).ToList()), admin: true));
        app.MapGet("/api/Auth/GetUserById", Get((h, u) =>
            data.Users.FirstOrDefault(x => x.Id == Q(h, "id")) is { } user ? Results.Json((DetailedUserDto)user) : Results.NotFound(), admin: true));
        app.MapPut("/api/Auth/EditUser", Read<EditUserDto>((h, u, edit) =>
        {
            if (data.Users.FirstOrDefault(x => x.Id == edit.Id) is not { } user) return Results.Json(Answer(false, $"No user {edit.Id}"));
            foreach (var p in typeof(DetailedUserDto).GetProperties().Where(p => p.Name is not ("Id" or "UserName")))
                p.SetValue(user, p.GetValue(edit));
            return Results.Json(Answer(true, $"User {user.UserName} updated"));
        }, admin: true));

        app.MapGet("/api/Announcement/GetLatestAnnouncementAsync", Get((h, u) =>
            Results.Json(data.Announcements.OrderByDescending(a => a.CreatedOn).FirstOrDefault())));

        // ---- transactions ---------------------------------------------------------------------
        app.MapGet("/api/Transaction/MobiAppGetAllTransactionsPagedSorted", Get((h, u) =>
        {
            var list = Filtered(h, Visible(u));
            int.TryParse(Q(h, "PageSize"), out var size); int.TryParse(Q(h, "PageNumber"), out var number);
            size = size <= 0 ? 50 : size; number = Math.Max(number, 1);
            return Results.Json(list.OrderByDescending(t => t.Date).Skip((number - 1) * size).Take(size).Select(t => (DetailedTransactionDto)t).ToList());
        }));
        app.MapGet("/api/Transaction/search", Get((h, u) => Results.Json(Visible(u)
            .Where(t => t.MName == Q(h, "MName") && t.MNumber == Q(h, "MNumber"))
            .OrderByDescending(t => t.Date).Select(t => (DetailedTransactionDto)t).ToList())));
        app.MapPost("/api/Transaction/deposit", Read<TransactionRequestDto>((h, u, r) =>
        {
            if (!data.Paybills.Any(p => p.PaybillNo == r.Mpaybillno)) return Results.Json(Answer(false, $"Unknown paybill {r.Mpaybillno}"));
            if (string.IsNullOrWhiteSpace(r.AccountNumber) || r.Amount <= 0) return Results.Json(Answer(false, "An account and a positive amount are required"));
            r.Mref = "MB" + (data.Transactions.Count + 1).ToString("D6");
            r.MName = u.UserName.ToUpperInvariant(); r.MNumber = u.PhoneNumber; r.UserId = u.Id;
            var txn = NewTxn(u, r, TransStatus.Complete);
            data.Transactions.Add(txn);
            return Results.Json(Answer(true, $"Transaction {txn.TransactionId} of {r.Amount} to {r.AccountNumber} created"));
        }));
        app.MapPost("/api/Transaction/Retry", Read<DetailedTransactionDto>((h, u, d) =>
        {
            if (Visible(u).FirstOrDefault(t => t.Id == d.Id) is not { } txn) return Results.Json(Answer(false, $"No transaction {d.Id}"));
            txn.Status = TransStatus.Success; txn.ExtRef = "R" + txn.Id; txn.UpdateOn = DateTime.Now; txn.MsgLog = "Retried";
            return Results.Json(Answer(true, $"Transaction {txn.TransactionId} retried"));
        }));
        app.MapPut("/api/Transaction/{id:int}", Read<UpdateTransactionModelDto>((h, u, d) =>
        {
            if (Visible(u).FirstOrDefault(t => t.Id == d.Id) is not { } txn) return Results.Text($"No transaction {d.Id}", statusCode: 404);
            (txn.Status, txn.ExtRef, txn.DestinationAccount, txn.MsgLog, txn.UpdateOn) = (d.Status, d.ExtRef, d.DestinationAccount, d.MsgLog, DateTime.Now);
            return Results.Text($"Transaction {txn.TransactionId} updated to {txn.Status}");
        }));
        app.MapPost("/api/Transaction/TransactionReversal", Read<DetailedTransactionDto>((h, u, d) =>
        {
            if (Visible(u).FirstOrDefault(t => t.Id == d.Id) is not { } txn) return Results.Json(Answer(false, $"No transaction {d.Id}"));
            if (txn.Status == TransStatus.Reversal) return Results.Json(Answer(false, $"Transaction {txn.TransactionId} is already reversed"));
            // A forced reversal arrives with Status Reversal already set and reverses whatever the stored status.
            if (d.Status != TransStatus.Reversal && txn.Status is not (TransStatus.Complete or TransStatus.Success))
                return Results.Json(Answer(false, $"Transaction {txn.TransactionId} is {txn.Status} and cannot be reversed"));
            txn.Status = TransStatus.Reversal; txn.ExtRef = ""; txn.UpdateOn = DateTime.Now; txn.MsgLog = "Reversed";
            return Results.Json(Answer(true, $"Transaction {txn.TransactionId} reversed"));
        }));
        app.MapPost("/api/Transaction/Transfer", Read<TransferRequestDto>((h, u, r) =>
        {
            var source = data.Accounts.FirstOrDefault(a => a.AccountName == r.SourceAccount);
            var destination = data.Accounts.FirstOrDefault(a => a.AccountName == r.DestinationAccount);
            if (source == null || destination == null) return Results.Json(Answer(false, $"Unknown account {(source == null ? r.SourceAccount : r.DestinationAccount)}"));
            if (!IsAdmin(u) && source.UserId != u.Id) return Results.Json(Answer(false, $"Account {source.AccountName} is not yours"));
            if (r.Amount <= 0 || source.Balance < r.Amount) return Results.Json(Answer(false, $"Balance of {source.AccountName} is too small for {r.Amount}"));
            source.Balance -= r.Amount; destination.Balance += r.Amount;
            return Results.Json(Answer(true, $"Transferred {r.Amount} from {source.AccountName} to {destination.AccountName}"));
        }));
        IResult Sync(User u, List<TransactionRequestDto> requests, bool p2p)
        {
            var added = new List<DetailedTransactionDto>();
            foreach (var r in requests.Where(r => !string.IsNullOrEmpty(r.Mref) && !data.Transactions.Any(t => t.TransactionId == r.Mref)))
            {
                var txn = NewTxn(u, r, p2p ? TransStatus.Success : TransStatus.Complete);
                if (p2p) { txn.ExtRef = "D" + txn.Id; txn.Service = Service.Airtime; txn.Provider = Provider.Airtel; }
                data.Transactions.Add(txn);
                added.Add(txn);
            }
            return Results.Json(added);
        }
        app.MapPost("/api/Transaction/TransactionsSync", Read<List<TransactionRequestDto>>((h, u, r) => Sync(u, r, false)));
        app.MapPost("/api/Transaction/P2pTransactionsSync", Read<List<TransactionRequestDto>>((h, u, r) => Sync(u, r, true)));
        app.MapGet("/api/Transaction/CompleteP2PSync", Get((h, u) =>
        {
            if (Visible(u).FirstOrDefault(t => t.TransactionId == Q(h, "mref")) is not { } txn)
                return Results.Json(Answer(false, $"No P2P transaction {Q(h, "mref")}"));
            if (txn.Status == TransStatus.Complete) return Results.Json(Answer(false, $"P2P {txn.TransactionId} is already complete"));
            txn.Status = TransStatus.Complete; txn.UpdateOn = DateTime.Now;
            return Results.Json(Answer(true, $"P2P {txn.TransactionId} completed"));
        }));

        // ---- accounts and payments ------------------------------------------------------------
        app.MapGet("/api/Account/GetAllAccountPagedSorted", Get((h, u) =>
            Results.Json(data.Accounts.Where(a => IsAdmin(u) || a.UserId == u.Id).Select(a => (DetailedAccountDto)a).ToList())));
        app.MapPost("/api/Account/AccountNfloatSummary", Read<AccountNfloatDto>((h, u, r) =>
            data.Accounts.Any(a => a.AccountName == r.UserName && (IsAdmin(u) || a.UserId == u.Id))
                ? Results.Json(LoanSummary(data, r)) : Results.NotFound()));
        app.MapPost("/api/Payment/MakePaymentMExpress", Read<PushRequest>((h, u, r) =>
        {
            if (!data.Accounts.Any(a => a.AccountName == r.AccountReference)) return Results.Text($"unknown account {r.AccountReference}", statusCode: 400);
            if (!decimal.TryParse(r.Amount, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                return Results.Text($"the amount must be a positive number, not '{r.Amount}'", statusCode: 400);
            data.PushRequests.Add(r);
            return Results.Json(Answer(true, $"Push of {amount} for {r.AccountReference} to {r.PhoneNumber} recorded"));
        }));
        app.MapPost("/api/Payment/TransactionStatus", Read<TransactionStatusQueryDto>((h, u, r) =>
            Visible(u).FirstOrDefault(t => t.TransactionId == r.TransId && t.Paybill == r.Paybill && t.DestinationAccount == r.AccNo) is { } txn
                ? Results.Json(Answer(true, $"Transaction {txn.TransactionId}: {txn.Status}, {txn.Amount} to {txn.DestinationAccount} on {txn.Date:yyyy-MM-dd HH:mm}"))
                : Results.Json(Answer(false, $"No transaction {r.TransId} for paybill {r.Paybill} and account {r.AccNo}"))));

        // ---- reports --------------------------------------------------------------------------
        app.MapGet("/api/Report/SalesSummary", Get((h, u) =>
        {
            var list = Filtered(h, Visible(u));
            Enum.TryParse<GroupBy>(Q(h, "GroupBy"), out var groupBy);
            decimal Rate(Txn t, bool vendor)
            {
                var paybill = data.Paybills.FirstOrDefault(p => p.PaybillNo == t.Paybill);
                var v = data.Vendors.FirstOrDefault(x => x.Name == t.Provider.ToString());
                return (t.Provider, vendor) switch
                {
                    (Provider.Airtel, false) => paybill?.ReferalAirtelComm ?? 0, (Provider.Telkom, false) => paybill?.ReferalTelkomComm ?? 0,
                    (_, false) => paybill?.ReferalSafcomComm ?? 0, (Provider.Airtel, true) => v?.VendorAirtelComm ?? 0,
                    (Provider.Telkom, true) => v?.VendorTelkomComm ?? 0, _ => v?.VendorSafaricomComm ?? 0,
                } / 100m;
            }
            return Results.Json(list.GroupBy(t => groupBy switch
                {
                    GroupBy.Paybill => t.Paybill, GroupBy.Provider => t.Provider.ToString(),
                    GroupBy.Service => t.Service.ToString(), _ => t.Date.ToString("yyyy-MM-dd"),
                })
                .Select(g => new ReportDto
                {
                    Grp = g.Key, Count = g.Count(), Amount = g.Sum(t => t.Amount), Comm = g.Sum(t => t.Amount * Rate(t, false)),
                    Profit = g.Sum(t => t.Amount * (Rate(t, true) - Rate(t, false))),
                })
                .OrderBy(r => r.Grp).ToList());
        }));
        app.MapGet("/api/Customer/SalesByCustomer", Get((h, u) => Results.Json(Visible(u)
            .Where(t => !string.IsNullOrEmpty(t.MNumber))
            .GroupBy(t => t.MNumber)
            .Select(g => new CustomerSalesSummaryDto { Grp = g.Key, Name = g.First().MName, Count = g.Count(), Amount = g.Sum(t => t.Amount) })
            .OrderByDescending(c => c.Amount).ToList())));

        // ---- paybills, vendors ----------------------------------------------------------------
        app.MapGet("/api/Paybill/GetAllPaybillPagedSorted", Get((h, u) => Results.Json(data.Paybills), admin: true));
        app.MapGet("/api/Paybill/GetById", Get((h, u) =>
            data.Paybills.FirstOrDefault(p => p.Id.ToString() == Q(h, "Id")) is { } p ? Results.Json(p) : Results.NotFound(), admin: true));
        app.MapPut("/api/Paybill/UpdatePaybill", Read<UpdatePaybillDto>((h, u, edit) =>
        {
            if (data.Paybills.FirstOrDefault(p => p.Id == edit.Id) is not { } paybill) return Results.Text($"No paybill {edit.Id}", statusCode: 404);
            foreach (var p in typeof(DatailedPaybillDto).GetProperties().Where(p => p.Name is not ("Id" or "PaybillNo" or "PaybillBalance")))
                p.SetValue(paybill, p.GetValue(edit));
            return Results.Json(Answer(true, $"Paybill {paybill.PaybillNo} updated"));
        }, admin: true));
        app.MapGet("/api/Vendor/GetAllVendorsPagedSorted", Get((h, u) => Results.Json(data.Vendors.Select(v => (VendorDto)v).ToList()), admin: true));
        app.MapGet("/api/Vendor/GetById", Get((h, u) =>
            data.Vendors.FirstOrDefault(v => v.Id.ToString() == Q(h, "id")) is { } v ? Results.Json((VendorDto)v) : Results.NotFound(), admin: true));
        string[] sysAdminOnly = ["PretupsExtCode", "PretupsExtnwCode", "AccessKey", "Url"];
        app.MapPut("/api/Vendor/UpdateVendor", Read<UpdateVendorsDto>((h, u, edit) =>
        {
            if (data.Vendors.FirstOrDefault(v => v.Id == edit.Id) is not { } vendor) return Results.Text($"No vendor {edit.Id}", statusCode: 404);
            foreach (var p in typeof(VendorDto).GetProperties().Where(p => p.Name is not ("Id" or "Name" or "Balance" or "UpdatedOn")
                         && (Has(u, "SysAdmin") || !sysAdminOnly.Contains(p.Name))))
                p.SetValue(vendor, p.GetValue(edit));
            vendor.UpdatedOn = DateTime.Now;
            return Results.Json(Answer(true, $"Vendor {vendor.Name} updated"));
        }, admin: true));
        app.MapPut("/api/Vendor/TurnP2pOnOff", Get((h, u) =>
        {
            if (!Has(u, "P2P") && !IsAdmin(u)) return Results.StatusCode(403);
            if (data.Vendors.FirstOrDefault(v => string.Equals(v.UserName, Q(h, "vendorUserName"), StringComparison.OrdinalIgnoreCase)) is not { } vendor)
                return Results.NotFound();
            vendor.P2pOn = bool.TryParse(Q(h, "status"), out var on) && on;
            return Results.Json(vendor.P2pOn);
        }));
        return app;
    }

    /// The filters of a transaction query: status, type, provider, service (All: any), dates (a
    /// default date means no bound), name, account, reference and paybill.
    static IEnumerable<Txn> Filtered(HttpContext h, IEnumerable<Txn> list)
    {
        static DateTime? Date(string s) => s.Length >= 16 && DateTime.TryParseExact(s[..16], "yyyy-MM-ddTHH:mm",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d != default ? d : null;
        var query = h.Request.Query;
        if (Enum.TryParse<TransStatus>(query["Status"], out var status)) list = list.Where(t => t.Status == status);
        if (Enum.TryParse<TransactionType>(query["transactionType"], out var type)) list = list.Where(t => t.TransactionType == type);
        if (Enum.TryParse<Provider>(query["Provider"], out var provider)) list = list.Where(t => t.Provider == provider);
        if (Enum.TryParse<Service>(query["Service"], out var service) && service != Service.All) list = list.Where(t => t.Service == service);
        if (Date(query["DateFrom"].ToString()) is { } from) list = list.Where(t => t.Date >= from);
        if (Date(query["DateTo"].ToString()) is { } to) list = list.Where(t => t.Date <= to.AddSeconds(59));
        if (query["Name"].ToString() is { Length: > 0 } name) list = list.Where(t => t.MName?.Contains(name, StringComparison.OrdinalIgnoreCase) == true);
        if (query["AccountNo"].ToString() is { Length: > 0 } account) list = list.Where(t => t.DestinationAccount == account);
        if (query["Ref"].ToString() is { Length: > 0 } reference) list = list.Where(t => t.TransactionId == reference);
        if (query["Paybill"].ToString() is { Length: > 0 } paybill) list = list.Where(t => t.Paybill == paybill);
        return list;
    }

    /// An account's float summary: its loans with no opening date, and its debtors with an amount
    /// outstanding on loans opened on or before the end date (all of them when none is sent).
    static AccountNfloatSummaryDto LoanSummary(Data data, AccountNfloatDto r)
    {
        var loans = data.Loans.Where(l => l.Account == r.UserName).ToList();
        DateTime? end = DateTime.TryParse(r.EndDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var e) ? e : null;
        return new AccountNfloatSummaryDto
        {
            UserName = r.UserName,
            MissingOpeningDateLoanItems = loans.Where(l => l.StartDate == null).ToList<LoanItemDto>(),
            CurrentAllDueLoanItems = loans.Where(l => l.Outstanding > 0 && (end == null || l.StartDate <= end)).ToList<LoanItemDto>(),
        };
    }
}
