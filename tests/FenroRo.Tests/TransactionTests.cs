using System.Text.RegularExpressions;
using FenroRo.Backend;
using SharedModels;

namespace FenroRo.Tests;

public class TransactionTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    /// <summary>
    /// Reseed on every test, because the fixture is shared across the class and these tests
    /// reverse, retry and edit seeded rows.
    /// </summary>
    public TransactionTests(AppFixture fixture) => app = fixture.Reseed();

    /// <summary>
    /// Counts list rows only, meaning lines that start with two spaces, a number, a dot and a
    /// space. For example, "  12. QAB… |" counts and "Status" does not.
    /// </summary>
    static int Rows(string screen) => Regex.Matches(screen, @"^  \d+\. ", RegexOptions.Multiline).Count;
    /// The number of the list row that shows the transaction.
    static string RowOf(string screen, string id) => screen.Split('\n').First(l => l.Contains(id)).Trim().Split('.')[0];
    /// <summary>
    /// Single throws unless exactly one transaction has the id, so a duplicate seed fails the test
    /// here.
    /// </summary>
    Txn Seeded(string id) => app.Data.Transactions.Single(t => t.TransactionId == id);

    [Fact]
    public void The_list_shows_the_latest_50_and_refresh_reloads()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        // Sixty rows dated three days ago is more than the 50-row limit. They push every seeded
        // row older than three days off the list.
        for (var i = 0; i < 60; i++)
            app.Data.Transactions.Add(new Txn { Id = 1000 + i, TransactionId = $"BULK{i:D3}", Date = DateTime.Today.AddDays(-3), UserId = "u-admin", Amount = 1 });
        // The bulk rows go into the shared data, so they are removed even when an assertion fails.
        // Ids from 1000 up are kept clear of the seeded ids.
        try
        {
            // The rows were added after login, so only a refresh shows them.
            var screen = phone.Execute("refresh");
            Assert.Equal(50, Rows(screen));
            Assert.Contains("Airtel float topped up, sales resume", screen);
            Assert.Contains("QAB1000001 |", screen);
            Assert.DoesNotContain("QAB1000007", screen);   // older than the 50 newest
        }
        finally { app.Data.Transactions.RemoveAll(t => t.Id >= 1000); }
    }

    [Fact]
    public void Filters_reach_the_server_and_reset_restores_the_defaults()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        Assert.Contains("[Close Filters]", phone.Execute("tap Open Filters"));
        phone.Execute("pick Status = Success");
        var screen = phone.Execute("tap Search");
        Assert.Equal(1, Rows(screen));
        Assert.Contains("QAB1000003 |", screen);

        phone.Execute("pick Status = Complete");
        phone.Execute("date #1 = " + DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd"));
        Assert.Contains("OLD CUSTOMER", phone.Execute("tap Search"));     // 45 days ago, inside the wider range
        phone.Execute("time #2 = 09:00");
        Assert.DoesNotContain("QAB1000001", phone.Execute("tap Search"));  // today at 09:15, after the end time

        phone.Execute("pick SearchBy = AccountNo");
        phone.Execute("type Type here = 0733333333");
        phone.Execute("pick Status = Reversal");
        phone.Execute("time #1 = 09:00");
        screen = phone.Execute("tap Search");
        Assert.Equal(1, Rows(screen));
        Assert.Contains("QAB1000006 |", screen);

        screen = phone.Execute("tap Reset");
        Assert.Contains("Picker (Status): -", screen);
        Assert.Contains("Picker (SearchBy): -", screen);
        Assert.Contains("Date #1: " + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"), screen);
        Assert.Contains("Time #1: 00:00", screen);
        Assert.Contains("Time #2: 23:59", screen);
        // A newline is appended so an empty entry still matches when it is the last line of the
        // screen.
        Assert.Contains("Entry #1 (Type here): \n", screen + "\n");
    }

    [Fact]
    public void A_new_transaction_is_confirmed_created_and_listed_after_a_refresh()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        Assert.Contains("== AddTransactionPage", phone.Execute("tap New TXN"));
        phone.Execute("type Paybill = 400200");
        phone.Execute("type Account = 0799999999");
        phone.Execute("type Amount = 120");
        Assert.Contains("ALERT \"Alert\": Do you want to transact 120  to 0799999999", phone.Execute("tap Submit"));
        Assert.Matches("ALERT \"Response\": Transaction MB\\d+ of 120.* to 0799999999 created", phone.Execute("yes"));
        Assert.Contains("== TransactionsPage", phone.Execute("ok"));
        Assert.Contains("| JANE | 0799999999 |", phone.Execute("refresh"));
    }

    [Fact]
    public void A_new_transaction_needs_account_and_amount_and_a_number()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("tap New TXN");
        phone.Execute("type Paybill = 400200");
        phone.Execute("type Amount = 50");
        Assert.DoesNotContain("ALERT", phone.Execute("tap Submit"));       // no account: nothing happens
        phone.Execute("type Account = 0799999999");
        phone.Execute("type Amount = fifty");
        Assert.Contains("ALERT \"Error\": Error msg : The input string 'fifty' was not in a correct format.", phone.Execute("tap Submit"));
        phone.Execute("ok");
        phone.Execute("type Paybill = 999999");
        phone.Execute("type Amount = 50");
        phone.Execute("tap Submit");
        var screen = phone.Execute("yes");
        Assert.Contains("ALERT \"Response\": Unknown paybill 999999", screen);
        Assert.Contains("== AddTransactionPage", phone.Execute("ok"));
    }

    [Fact]
    public void Details_retry_edit_reverse_force_reverse_and_back()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        // Row numbers follow the order of the list as jane sees it after the reseed.
        var screen = phone.Execute("row 2");                        // QAB1000002: Failed, no ExtRef
        Assert.Contains("== TxnDetailsPage \"QAB1000002\"", screen);
        Assert.Contains("JOHN KAMAU", screen);
        phone.Execute("tap Reverse");
        Assert.Contains("ALERT \"Response\": Transaction QAB1000002 is Failed and cannot be reversed", phone.Execute("yes"));
        phone.Execute("ok");
        Assert.Contains("ALERT \"Alert\": Are you sure you want to retry", phone.Execute("tap Retry"));
        Assert.Contains("ALERT \"Response\": Transaction QAB1000002 retried", phone.Execute("yes"));
        phone.Execute("ok");
        // The retry is checked in the data, not just in the alert text.
        Assert.Equal("R2", Seeded("QAB1000002").ExtRef);
        Assert.Contains("== TransactionsPage", phone.Execute("tap Back"));

        phone.Execute("row 3");                                     // QAB1000003: Success
        Assert.Contains("ALERT \"Alert\": Reversing a successful transaction may result in loss of funds.", phone.Execute("tap Reverse"));
        // The second tap must not queue another alert or reverse twice. The assertion after "ok"
        // checks that nothing else pops up.
        phone.Execute("tap Reverse");                               // a second tap while the first is open
        Assert.Contains("ALERT \"Response\": Transaction QAB1000003 reversed", phone.Execute("yes"));
        Assert.DoesNotContain("ALERT", phone.Execute("ok"));
        Assert.Equal(TransStatus.Reversal, Seeded("QAB1000003").Status);
        phone.Execute("tap Back");

        phone.Execute("row 1");                                     // QAB1000001: Complete
        phone.Execute("tap Force Reversal");
        Assert.Contains("ALERT \"Response\": Transaction QAB1000001 reversed", phone.Execute("yes"));
        Assert.Equal(TransStatus.Reversal, Seeded("QAB1000001").Status);

        var admin = app.LoggedIn("admin", "Admin#1");
        // Admin sees more transactions than jane, so the row number is looked up by id rather than
        // fixed.
        admin.Execute($"row {RowOf(admin.Execute("show"), "QAB1000009")}");                                // QAB1000009: Failed with ExtRef E9
        Assert.Contains("ALERT \"Alert\": Editing may yeild undesired results.", admin.Execute("tap Edit"));
        Assert.Contains("ALERT \"Response\": Transaction QAB1000009 updated to Success", admin.Execute("yes"));
        Assert.Equal(TransStatus.Success, Seeded("QAB1000009").Status);
    }

    [Fact]
    public void Retry_and_edit_are_refused_unless_the_transaction_failed_without_or_with_a_reference()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        phone.Execute("row 3");                                      // QAB1000003: Success, no ExtRef
        // Both the retry and edit messages are matched exactly as the app shows them.
        Assert.Contains("ALERT \"Response\": Transaction is not in a failed stated", phone.Execute("tap Retry"));
        phone.Execute("ok");
        Assert.Contains("ALERT \"Response\": Transaction not in a failed state", phone.Execute("tap Edit"));
        phone.Execute("ok");
        phone.Execute("tap Back");
        phone.Execute("row 2");                                      // QAB1000002: Failed, no ExtRef: retried, not edited
        Assert.Contains("ALERT \"Response\": Transaction not in a failed state", phone.Execute("tap Edit"));
        phone.Execute("ok");
        phone.Execute("tap Back");
        phone.Execute("row 1");                                      // QAB1000001: ExtRef S1
        Assert.Contains("ALERT \"Response\": Transaction is not in a failed stated", phone.Execute("tap Retry"));
        // Refused actions must leave the stored status and message log untouched.
        Assert.Equal((TransStatus.Success, null), (Seeded("QAB1000003").Status, Seeded("QAB1000003").MsgLog));
        Assert.Equal(TransStatus.Failed, Seeded("QAB1000002").Status);
        Assert.Null(Seeded("QAB1000001").MsgLog);
    }

    [Fact]
    public void Double_tapping_a_row_force_reverses_it_after_confirmation()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        // The row number is looked up, and "row2" double-taps that row.
        var n = RowOf(phone.Execute("show"), "QAB1000005");
        Assert.Contains("Are you sure you want to reverse the QAB1000005 ALI HASSAN 0777777777 1000?", phone.Execute($"row2 {n}"));
        // Declining must leave the status as it was, which the two lines below check in the data
        // and on the details page.
        phone.Execute("no");
        Assert.Equal(TransStatus.Complete, Seeded("QAB1000005").Status);
        Assert.Contains("Status\nComplete", phone.Execute($"row {n}"));          // the row is left as it was
        phone.Execute("back");
        phone.Execute($"row2 {n}");
        Assert.Contains("ALERT \"Response\": Transaction QAB1000005 reversed", phone.Execute("yes"));
        Assert.Equal(TransStatus.Reversal, Seeded("QAB1000005").Status);
    }

    [Fact]
    public void Swiping_a_row_lists_the_transactions_of_that_name_and_number_and_opens_their_details()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        // The search lists every transaction with the same name and number. Rows from other
        // customers must not appear.
        var screen = phone.Execute("swipe 1");                       // JOHN KAMAU 254711111111
        Assert.Contains("== SearchTxnPage", screen);
        Assert.Equal(3, Rows(screen));
        Assert.DoesNotContain("MARY", screen);
        Assert.Contains("== TxnDetailsPage \"QAB1000004\"", phone.Execute("row 3"));
        Assert.Contains("== SearchTxnPage", phone.Execute("tap Back"));
        Assert.Contains("== TransactionsPage", phone.Execute("back"));
    }
}
