/*
 * Builds the XAML-defined page and binds it to the supplied view model.
 */
using FenroRo.ViewModels;

namespace FenroRo.Views;

public partial class SalesSummaryReportPage : ContentPage
{
    public SalesSummaryReportPage(SalesSummaryReportsViewModel viewModel)
    {
        InitializeComponent();
        // XAML bindings on this page resolve against this view model.
        BindingContext = viewModel;
    }
}
