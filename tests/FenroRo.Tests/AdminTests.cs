using FenroRo.Services;
using SharedModels;
using SharedModels.Vendor;

namespace FenroRo.Tests;

public class AdminTests : IClassFixture<AppFixture>
{
    readonly AppFixture app;
    public AdminTests(AppFixture fixture) => app = fixture.Reseed();

    [Fact]
    public void A_paybill_is_edited_saved_and_the_list_shows_the_change()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        Assert.Contains("1. Main Paybill | 400200 | 120000 | mainapi", phone.Execute("menu Paybills"));
        Assert.Contains("== DetailsPaybillPage", phone.Execute("row 1"));
        phone.Execute("type #1 = mainapi2");
        Assert.Contains("ALERT \"Response\": Paybill 400200 updated", phone.Execute("tap Save"));
        phone.Execute("ok");
        phone.Execute("tap Back");
        Assert.Contains("1. Main Paybill | 400200 | 120000 | mainapi2", phone.Execute("refresh"));
        Assert.Equal("mainapi2", app.Data.Paybills[0].ApiUser);
    }

    [Fact]
    public void Trans_status_needs_all_three_fields_and_shows_the_servers_answer()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        phone.Execute("menu Paybills");
        phone.Execute("tap Trans Status");
        phone.Execute("type Paybill Number = 400200");
        phone.Execute("type Trans id = QAB1000001");
        // Account No. is still empty, so the request is held back with this error.
        Assert.Contains("ALERT \"Error\": Paybill Number, Transaction Id or Account Number cannot be empty", phone.Execute("tap Submit"));
        phone.Execute("ok");
        phone.Execute("type Account No. = 0711111111");
        Assert.Contains("ALERT \"Sent\": Transaction QAB1000001: Complete, 100 to 0711111111", phone.Execute("tap Submit"));
        Assert.Contains("== PaybillsPage", phone.Execute("ok"));

        phone.Execute("tap Trans Status");
        phone.Execute("type Paybill Number = 400200");
        phone.Execute("type Trans id = QAB1000001");
        phone.Execute("type Account No. = 0711111111");
        // With an unreachable URL the call throws. Only the "Error msg : " prefix is matched,
        // since the exception text after it varies.
        App.url = AppFixture.Unreachable();
        Assert.Contains("ALERT \"Error\": Error msg : ", phone.Execute("tap Submit"));
        Assert.Contains("== TransStatuspage", phone.Execute("ok"));
    }

    [Fact]
    public void A_vendor_is_edited_and_saved_and_only_a_sysadmin_sees_the_sysadmin_fields()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        Assert.Contains("2. Airtel | 40000 | 3000", phone.Execute("menu Vendors"));
        var screen = phone.Execute("row 2");
        Assert.Contains("== VendorsDetailsPage \"Airtel\"", screen);
        // A plain admin gets no Access Key field. The sysadmin below sees both the field and its
        // value.
        Assert.DoesNotContain("Access Key", screen);
        phone.Execute("type #1 = 4500");
        Assert.Contains("ALERT \"Response\": Vendor Airtel updated", phone.Execute("tap Save"));
        phone.Execute("ok");
        phone.Execute("back");
        Assert.Contains("2. Airtel | 40000 | 4500", phone.Execute("refresh"));

        var sysadmin = app.LoggedIn("sysadmin", "Sys#1");
        sysadmin.Execute("menu Vendors");
        screen = sysadmin.Execute("row 2");
        Assert.Contains("Access Key", screen);
        Assert.Contains("airkey", screen);
    }

    [Fact]
    public void A_user_is_edited_and_saved()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        Assert.Contains("3. jane |", phone.Execute("menu Users"));
        var screen = phone.Execute("row 3");
        Assert.Contains("== UserDetailsPage \"jane\"", screen);
        // The Approved box starts unchecked, so the saved true can only come from this edit.
        Assert.Contains("CheckBox #4: [ ]", screen);
        phone.Execute("check #4");                                    // Approved
        phone.Execute("type #4 = 1500");                              // Credit Limit
        Assert.Contains("ALERT \"Response\": User jane updated", phone.Execute("tap Save"));
        var jane = app.Data.Users.Single(u => u.UserName == "jane");
        Assert.True(jane.IsApproved);
        Assert.Equal(1500, jane.CreditLimit);
    }

    [Fact]
    public void Refreshed_paybill_vendor_and_user_details_show_the_servers_values_not_an_unsaved_edit()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        phone.Execute("menu Paybills");
        Assert.Contains("Name\nMain Paybill\n", phone.Execute("row 1"));
        phone.Execute("type #1 = unsaved");
        // Refresh reloads from the server and replaces the typed "unsaved" with the stored API
        // user.
        Assert.Contains("Entry #1 (): mainapi\n", phone.Execute("refresh"));

        phone.Execute("menu Vendors");
        phone.Execute("row 2");
        phone.Execute("type #1 = 9999");                             // Bal. Threshold
        Assert.Contains("Entry #1 (): 3000\n", phone.Execute("refresh"));

        phone.Execute("menu Users");
        phone.Execute("row 3");
        phone.Execute("type #1 = new@fenroro.example");               // Email
        Assert.Contains("Entry #1 (): jane@fenroro.example\n", phone.Execute("refresh"));
    }

    [Fact]
    public async Task A_failed_edit_after_a_saved_one_is_answered_as_failed()
    {
        // Called only for what logging in leaves behind; its phone is never used.
        app.LoggedIn("admin", "Admin#1");
        var paybills = new PaybillService(null, null);
        Assert.True((await paybills.EditPaybill(new UpdatePaybillDto { Id = 1, Name = "Main Paybill" })).IsSuccess);
        // An edit that fails right after a successful one must not report success. The server's
        // reason is passed on after the "Failed, " text.
        var failed = await paybills.EditPaybill(new UpdatePaybillDto { Id = 99 });
        Assert.Equal((false, "paybill update Failed, No paybill 99"), (failed.IsSuccess, failed.Message));

        var vendors = new VendorService(null);
        Assert.True((await vendors.EditVendor(new UpdateVendorsDto { Id = 1 })).IsSuccess);
        Assert.False((await vendors.EditVendor(new UpdateVendorsDto { Id = 99 })).IsSuccess);
    }

    [Fact]
    public void A_failed_details_refresh_shows_nothing_of_the_record_shown_before()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        phone.Execute("menu Paybills");
        phone.Execute("row 1");
        Assert.Contains("Main Paybill", phone.Execute("refresh"));
        phone.Execute("back");
        phone.Execute("row 2");
        // Record 2 is removed between opening and refreshing. The failed refresh must not show
        // record 1 from the details page opened before.
        app.Data.Paybills.RemoveAll(p => p.Id == 2);                  // deleted meanwhile
        Assert.DoesNotContain("Main Paybill", phone.Execute("refresh"));

        phone.Execute("menu Vendors");
        Assert.Contains("== VendorsDetailsPage \"Safaricom\"", phone.Execute("row 1"));
        phone.Execute("refresh");
        phone.Execute("back");
        phone.Execute("row 2");
        app.Data.Vendors.RemoveAll(v => v.Name == "Airtel");
        Assert.DoesNotContain("Safaricom", phone.Execute("refresh"));

        phone.Execute("menu Users");
        phone.Execute("row 1");
        phone.Execute("refresh");
        phone.Execute("back");
        phone.Execute("row 3");
        app.Data.Users.RemoveAll(u => u.UserName == "jane");
        // After jane is gone, the refresh must not fall back to row 1's user.
        Assert.DoesNotContain("== UserDetailsPage \"admin\"", phone.Execute("refresh"));
    }

    [Fact]
    public void Lists_are_filled_on_the_ui_thread()
    {
        var phone = app.LoggedIn("admin", "Admin#1");
        var onUiThread = new List<bool>();
        void Refresh(string open, Func<object, System.Collections.Specialized.INotifyCollectionChanged> list)
        {
            phone.Execute(open);
            // The handler is attached after the page opens, so only changes made by the refresh
            // are recorded.
            list(Shell.Current.CurrentPage.BindingContext).CollectionChanged += (_, _) => onUiThread.Add(MainThread.IsMainThread);
            phone.Execute("refresh");
        }
        Refresh("menu Vendors", vm => ((ViewModels.Vendor.VendorsViewModel)vm).Vendors);
        Refresh("menu Paybills", vm => ((ViewModels.Paybill.PaybillsViewModel)vm).Paybills);
        Refresh("menu Users", vm => ((ViewModels.Authy.UsersViewModel)vm).Users);
        Refresh("menu Accounts", vm => ((ViewModels.AccountsViewModel)vm).Accounts);
        Refresh("menu Sales Summary", vm => ((ViewModels.SalesSummaryReportsViewModel)vm).ReportDtos);
        phone.Execute("menu Txns");
        Refresh("swipe 1", vm => ((ViewModels.SearchTxnViewModel)vm).SearchedTxns);
        // This guards against passing with no changes recorded at all.
        Assert.NotEmpty(onUiThread);
        Assert.All(onUiThread, Assert.True);
    }

    [Fact]
    public void Users_without_an_admin_role_are_not_authorised_for_vendors_users_and_paybills()
    {
        var phone = app.LoggedIn("jane", "Jane#1");
        Assert.Contains("ALERT \"Error\": Not Authorize to view this page", phone.Execute("menu Vendors"));
        phone.Execute("ok");
        Assert.Contains("ALERT \"Error\": Not Authorize to view this page", phone.Execute("menu Users"));
        phone.Execute("ok");
        var screen = phone.Execute("menu Paybills");
        // Only checks that no paybill data reaches a plain user; no alert is asserted here.
        Assert.DoesNotContain("400200", screen);
    }
}
