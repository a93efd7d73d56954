using System.Globalization;
using System.Text.Json;
using SharedModels;

namespace FenroRo.Tests;

public class SmsTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    public SmsTests(AppFixture fixture) => app = fixture.Reseed();

    /// <summary>
    /// The date column is always now; the message's age lives only in the body's "Confirmed on"
    /// time.
    /// </summary>
    static object Mpesa(int id, string receipt, TimeSpan age, string name, string phone, string account) => new
    {
        _id = id, thread_id = 1, address = "MPESA", person = (string)null, type = 1,
        date = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
        body = $"{receipt} Confirmed on {(DateTime.Now - age).ToString("dd/MM/yy 'at' h:mm tt", CultureInfo.InvariantCulture)} " +
               $"Ksh500.00 received from {name} {phone}. Account Number {account} New Utility balance is Ksh25000.00",
    };

    /// <summary>
    /// Airtel bodies carry no time, so the age goes into the date column.
    /// </summary>
    static object Airtel(int id, string receipt, TimeSpan age, string account) => new
    {
        _id = id, thread_id = 2, address = "airtelmoney", person = (string)null, type = 1,
        // The parser adds 3 hours to the date column read as UTC and compares that with local time.
        date = new DateTimeOffset(DateTime.SpecifyKind(DateTime.Now.AddHours(-3) - age, DateTimeKind.Unspecified), TimeSpan.Zero).ToUnixTimeMilliseconds(),
        body = $"{receipt} Successful. Airtime top-up of Ksh100 to {account}. Bonus Airtime Ksh0. Balance Ksh900.",
    };

    /// <summary>
    /// A fresh inbox file per call, so tests never share messages.
    /// </summary>
    static string Inbox()
    {
        var file = Path.Combine(Path.GetTempPath(), $"fenroro-inbox-{Guid.NewGuid():N}.json");
        File.WriteAllText(file, JsonSerializer.Serialize(new[]
        {
            Mpesa(1, "SLB1AAA111", TimeSpan.FromMinutes(30), "GRACE MUTUA", "254733000111", "0733000111"),
            Mpesa(2, "SLB2BBB222", TimeSpan.FromHours(3), "PAUL NJOROGE", "254733000222", "0733000222"),
            Mpesa(3, "SLB3CCC333", TimeSpan.FromHours(6), "OLD SENDER", "254733000333", "0733000333"),
            Airtel(4, "RAP4DDD444", TimeSpan.FromMinutes(20), "0788000444"),
            Airtel(5, "RAP5EEE555", TimeSpan.FromHours(6), "0788000555"),
        }));
        return file;
    }

    [Fact]
    public void Mpesa_messages_are_synced_after_set_listed_and_not_synced_twice()
    {
        var phone = app.LoggedIn("jane", "Jane#1", Inbox());
        phone.Execute("menu Sync Sms");
        Assert.Contains("ALERT \"Warning\": Setting not done, Kindly use the fields above", phone.Execute("tap Refresh"));
        phone.Execute("ok");
        var session = Preferences.Get("TokensDetails", "");
        // With the session removed, Set fails with the error alert and then warns that the setting
        // is not done. The session is put back afterwards.
        Preferences.Remove("TokensDetails");                                     // the saved session is gone
        Assert.Contains("ALERT \"Error\": Error msg : ", phone.Execute("tap Set"));
        Assert.Contains("ALERT \"Warning\": Setting not done", phone.Execute("ok"));
        phone.Execute("ok");
        Preferences.Set("TokensDetails", session);

        phone.Execute("type Enter Paybill here = 400200");
        // "Type here" takes hours; 10 is cut to 4, which keeps the 30-minute and 3-hour messages
        // and drops the 6-hour one.
        phone.Execute("type Type here = 10");
        var vm = (ViewModels.Sms.SmsViewModel)Shell.Current.CurrentPage.BindingContext;
        var rowsWhenFree = new List<int>();
        // Records the row count each time IsBusy turns false. A single 2 means busy cleared once,
        // after the reload had its rows.
        vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(vm.IsBusy) && !vm.IsBusy) rowsWhenFree.Add(vm.MissedTransactions.Count); };
        var screen = phone.Execute("tap Set");
        Assert.Equal([2], rowsWhenFree);                                        // busy until the reload has its rows
        Assert.Contains("Entry #3 (Type here): 4", screen);                    // capped at 4 hours
        Assert.Contains("1. SLB1AAA111 |", screen);
        Assert.Contains("|  GRACE MUTUA  | 0733000111 | 500.00", screen);
        Assert.Contains("2. SLB2BBB222 |", screen);
        Assert.DoesNotContain("SLB3CCC333", screen);                            // 6 hours old
        Assert.DoesNotContain("RAP4DDD444", screen);                            // Airtel is for P2P users
        var synced = app.Data.Transactions.Single(t => t.TransactionId == "SLB1AAA111");
        // The record takes the sender's number from the body, not the account number, and 500 from
        // Ksh500.00.
        Assert.Equal(("u-jane", "400200", "254733000111", 500m), (synced.UserId, synced.Paybill, synced.MNumber, synced.Amount));

        // A second sync neither lists an already synced message nor stores it twice.
        screen = phone.Execute("tap Refresh");
        Assert.DoesNotContain("SLB1AAA111", screen);
        Assert.Single(app.Data.Transactions, t => t.TransactionId == "SLB1AAA111");
    }

    [Fact]
    public void Only_messages_inside_the_hours_window_are_synced()
    {
        var phone = app.LoggedIn("jane", "Jane#1", Inbox());
        phone.Execute("menu Sync Sms");
        phone.Execute("type Enter Paybill here = 400200");
        // A 1-hour window keeps the 30-minute message and drops the 3-hour one.
        phone.Execute("type Type here = 1");
        var screen = phone.Execute("tap Set");
        Assert.Contains("1. SLB1AAA111 |", screen);
        Assert.DoesNotContain("SLB2BBB222", screen);
    }

    [Fact]
    public void P2p_users_sync_airtel_top_ups_turn_p2p_on_and_off_assign_and_complete()
    {
        var phone = app.LoggedIn("peter", "Peter#1", Inbox());
        var screen = phone.Execute("menu Sync Sms");
        Assert.Contains("P2p On/Off\n[on]", screen);                           // P2P controls, no paybill fields
        Assert.DoesNotContain("Enter Paybill here", screen);
        screen = phone.Execute("tap Set");
        Assert.Contains("1. RAP4DDD444 |", screen);
        Assert.Contains("| 0788000444 | 100", screen);
        // The 20-minute top-up falls inside the window, and the 6-hour one does not.
        Assert.DoesNotContain("RAP5EEE555", screen);                            // too old
        Assert.DoesNotContain("SLB1AAA111", screen);

        // Each tap flips the stored P2pOn and shows the opposite button.
        Assert.Contains("[Off]", phone.Execute("tap on"));
        Assert.True(app.Data.Vendors.Single(v => v.UserName == "peter").P2pOn);
        Assert.Contains("[on]", phone.Execute("tap Off"));
        Assert.False(app.Data.Vendors.Single(v => v.UserName == "peter").P2pOn);

        Assert.Contains("Do you want to proceed to edit RAP4DDD444", phone.Execute("row2 1"));
        Assert.Contains("ALERT \"Response\": Transaction RAP4DDD444 updated to Assigned", phone.Execute("yes"));
        phone.Execute("ok");
        var txn = app.Data.Transactions.Single(t => t.TransactionId == "RAP4DDD444");
        // Assigning sets ExtRef to "P" followed by the transaction's Id.
        Assert.Equal((TransStatus.Assigned, "P" + txn.Id), (txn.Status, txn.ExtRef));

        Assert.Contains("== TxnDetailsPage \"RAP4DDD444\"", phone.Execute("row 1"));
        Assert.Contains("Are you sure you want to complete The p2p", phone.Execute("tap Complete P2P"));
        Assert.Contains("ALERT \"Response\": P2P RAP4DDD444 completed", phone.Execute("yes"));
        Assert.Equal(TransStatus.Complete, txn.Status);
    }
}
