/*
 * Builds the app's Shell navigation container. It loads the XAML-defined layout, attaches a new
 * AppShellViewModel for its bindings, and maps route names to page types so navigation by route
 * string can create the matching page.
 */
using FenroRo.ViewModels;
using FenroRo.Views;

namespace FenroRo;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against this new view model;
        // each shell gets its own instance.
        BindingContext = new AppShellViewModel();
        //Register Pages So Navigation Can Work.
        Routing.RegisterRoute("MainPage", typeof(MainPage));
        // Navigation must pass these route strings exactly, since they are plain keys and are not
        // derived from the page type.
        Routing.RegisterRoute("LoginPage", typeof(Views.LoginPage));
        Routing.RegisterRoute("SignUpPage", typeof(Views.SignUpPage));
        Routing.RegisterRoute("ForgotPasswordPage", typeof(Views.Authy.ForgotPasswordPage));
        Routing.RegisterRoute("SignOutPage", typeof(Views.SignOutPage ));
        Routing.RegisterRoute("EditTransactionPage", typeof(Views.EditTransactionPage));
        Routing.RegisterRoute("AddTransactionPage", typeof(Views.AddTransactionPage));
        Routing.RegisterRoute("TxnDetailsPage", typeof(Views.TxnDetailsPage));
        Routing.RegisterRoute("AccountsPage" , typeof(Views.AccountsPage));
        // Pages in sub-namespaces are still registered under short names, so callers use
        // "AddFloatPage" without any namespace prefix.
        Routing.RegisterRoute("AddFloatPage", typeof(Views.Account.AddFloatPage));
        Routing.RegisterRoute("AccountDetailsPage", typeof(Views.Account.AccountDetailsPage));
        Routing.RegisterRoute("AccountNfloatSummaryPage", typeof(Views.Account.AccountNfloatSummaryPage));
        Routing.RegisterRoute("CustomersPage", typeof(Views.CustomersPage));
        Routing.RegisterRoute("SalesSummaryReportPage", typeof(Views.SalesSummaryReportPage));
        Routing.RegisterRoute("TransferTxnPage", typeof(Views.TransferTxnPage));
        Routing.RegisterRoute("SearchTxnPage", typeof(Views.SearchTxnPage));
        Routing.RegisterRoute("PaybillsPage", typeof(Views.PaybillsPage));
        Routing.RegisterRoute("DetailsPaybillPage", typeof(Views.Paybill.DetailsPaybillPage));
        Routing.RegisterRoute("AddPaybillPage", typeof(Views.Paybill.AddPaybillPage));
        // This route name ends in lowercase "page", and callers must use that spelling.
        Routing.RegisterRoute("TransStatuspage", typeof(Views.Paybill.TransStatuspage));
        Routing.RegisterRoute("VendorsPage", typeof(Views.VendorsPage));
        Routing.RegisterRoute("VendorsDetailsPage", typeof(Views.Vendor.VendorsDetailsPage));
        Routing.RegisterRoute("UserListPage", typeof(Views.UserListPage));
        Routing.RegisterRoute("UserDetailsPage", typeof(Views.UserDetailsPage));
        Routing.RegisterRoute("SyncSmsPage", typeof(Views.SyncSmsPage));
    }
}
