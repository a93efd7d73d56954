using FenroRo.Services;
using FenroRo.ViewModels;
using FenroRo.ViewModels.Account;
using FenroRo.ViewModels.Authy;
using FenroRo.ViewModels.Paybill;
using FenroRo.ViewModels.Sms;
using FenroRo.ViewModels.Vendor;
using FenroRo.Views;
using FenroRo.Views.Account;
using FenroRo.Views.Authy;
using FenroRo.Views.Paybill;
using FenroRo.Views.Vendor;
using valbenor.Services;

namespace FenroRo;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        // Services are singletons: one instance serves every view model for the app's life, so any
        // state a service holds persists across pages.
        builder.Services.AddSingleton<IAuthyService, AuthyService>();
        builder.Services.AddSingleton<IUserService, UserService>();
        builder.Services.AddSingleton<ITransactionService, TransactionService>();
        builder.Services.AddSingleton<IAccountService, AccountService>();
        builder.Services.AddSingleton<IPaybillService, PaybillService>();
        builder.Services.AddSingleton<IVendorService, VendorService>();
        builder.Services.AddSingleton<ICustomerService, CustomerService>();
        builder.Services.AddSingleton<IReportService, ReportService>();
        builder.Services.AddSingleton<ISmsService, SmsService>();
        builder.Services.AddSingleton<IAnnouncementService, AnnouncementService>();
        // Mapping profiles come only from MapperInitilizer; mapping between types it does not
        // configure throws when Map is called.
        builder.Services.AddAutoMapper(config => config.AddProfile<alriRel.AutoMapper.MapperInitilizer>());

        // Pages and view models are transient, so each resolve builds a fresh pair with no state
        // left from an earlier visit.
        builder.Services.AddTransient<LoadingPageViewModel>();
        // Each page takes its view model through the constructor, so the container can build a
        // page only when both are registered here.
        builder.Services.AddTransient<LoadingPage>();
        builder.Services.AddTransient<LoginViewModel>();
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<SignupViewModel>();
        builder.Services.AddTransient<SignUpPage>();
        builder.Services.AddTransient<ForgotPasswordViewmodel>();
        builder.Services.AddTransient<ForgotPasswordPage>();
        builder.Services.AddTransient<SignOutViewModel>();
        builder.Services.AddTransient<SignOutPage>();
        builder.Services.AddTransient<TransactionsViewModel>();
        builder.Services.AddTransient<TransactionsPage>();
        builder.Services.AddTransient<TxnDetailsViewModel>();
        builder.Services.AddTransient<TxnDetailsPage>();
        builder.Services.AddTransient<AddTxnViewModel>();
        builder.Services.AddTransient<AddTransactionPage>();
        builder.Services.AddTransient<SearchTxnViewModel>();
        builder.Services.AddTransient<SearchTxnPage>();
        builder.Services.AddTransient<TransferTxnViewModel>();
        builder.Services.AddTransient<TransferTxnPage>();
        builder.Services.AddTransient<AccountsViewModel>();
        builder.Services.AddTransient<AccountsPage>();
        builder.Services.AddTransient<AddFloatViewmodel>();
        builder.Services.AddTransient<AddFloatPage>();
        builder.Services.AddTransient<AccountDetailsViewModel>();
        builder.Services.AddTransient<AccountDetailsPage>();
        builder.Services.AddTransient<AccountNfloatSummaryViewModel>();
        builder.Services.AddTransient<AccountNfloatSummaryPage>();
        builder.Services.AddTransient<SalesSummaryReportsViewModel>();
        builder.Services.AddTransient<SalesSummaryReportPage>();
        builder.Services.AddTransient<CustomersViewModel>();
        builder.Services.AddTransient<CustomersPage>();
        builder.Services.AddTransient<PaybillsViewModel>();
        builder.Services.AddTransient<PaybillsPage>();
        builder.Services.AddTransient<DetailsPaybillViewModel>();
        builder.Services.AddTransient<DetailsPaybillPage>();
        builder.Services.AddTransient<TransStatusViewModel>();
        builder.Services.AddTransient<TransStatuspage>();
        builder.Services.AddTransient<VendorsViewModel>();
        builder.Services.AddTransient<VendorsPage>();
        builder.Services.AddTransient<VendorDetailsViewModel>();
        builder.Services.AddTransient<VendorsDetailsPage>();
        builder.Services.AddTransient<UsersViewModel>();
        builder.Services.AddTransient<UserListPage>();
        builder.Services.AddTransient<UserDetailsViewModel>();
        builder.Services.AddTransient<UserDetailsPage>();
        builder.Services.AddTransient<SmsViewModel>();
        builder.Services.AddTransient<SyncSmsPage>();

        // All registrations must be in place before Build; the built service provider takes no new
        // ones.
        return builder.Build();
    }
}
