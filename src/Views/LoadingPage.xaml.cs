using FenroRo.ViewModels.Authy;

namespace FenroRo.Views;

public partial class LoadingPage : ContentPage
{
    /// <summary>
    /// The view model checks the saved session when it is built and moves on to login or the
    /// transactions.
    /// </summary>
    public LoadingPage(LoadingPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
