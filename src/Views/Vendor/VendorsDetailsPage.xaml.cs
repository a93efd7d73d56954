/*
 * Builds the vendor details page from XAML and binds it to the supplied view model.
 */
using FenroRo.ViewModels.Vendor;

namespace FenroRo.Views.Vendor;

public partial class VendorsDetailsPage : ContentPage
{
	
    public VendorsDetailsPage(VendorDetailsViewModel viewModel)
    {
        InitializeComponent();
        // Elements created by InitializeComponent inherit this context for their bindings.
        BindingContext = viewModel;
    }
}
