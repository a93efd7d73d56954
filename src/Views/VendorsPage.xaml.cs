/*
 * Builds the page's XAML controls, then binds them to the supplied view model.
 */
namespace FenroRo.Views;

public partial class VendorsPage : ContentPage
{
    public VendorsPage(ViewModels.Vendor.VendorsViewModel viewmodel)
    {
        InitializeComponent();
        BindingContext = viewmodel;
    }
}
