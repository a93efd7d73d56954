/*
 * Builds the page from its XAML and binds it to the view model passed to its constructor.
 */
using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class TxnDetailsPage : ContentPage
{
    public TxnDetailsPage(TxnDetailsViewModel viewmodel)
    {
        InitializeComponent();
        // XAML bindings on this page resolve against this injected view model.
        BindingContext = viewmodel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}
