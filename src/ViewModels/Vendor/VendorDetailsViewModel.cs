using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels.Vendor;
using System;

namespace FenroRo.ViewModels.Vendor;

[QueryProperty("VendorDto", "VendorDto")]
public partial class VendorDetailsViewModel : BaseViewModel
{
    [ObservableProperty]
    private bool isRefreshing;

    [ObservableProperty]
    private VendorDto vendorDto;

    [ObservableProperty]
    private int vendorId;
    private readonly IVendorService _vendorService;
    private readonly IMapper _mapper;

    public VendorDetailsViewModel(IVendorService vendorService, IMapper mapper)
    {
        _vendorService = vendorService;
        _mapper = mapper;
        IsSysAdminRole();
    }




    [RelayCommand]
    async void VendorDetail()
    {
        // Execution continues after the alert, so a null VendorDto goes on to a null dereference
        // that the catch reports as an error.
        if (VendorDto is null)
            await Shell.Current.DisplayAlert("Response",
          "Null state",
          "OK");


        if (IsBusy)
            return;


        try
        {
            IsBusy = true;
            IsRefreshing = true;
            VendorDto = await _vendorService.VendorDetails(VendorDto.Id);
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
           $"Error msg: {ex.Message}",
           "OK");
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;

        }

    }


    [RelayCommand]
    async void EditVendor()
    {
        // As in VendorDetail, a null VendorDto falls through to the mapper call below.
        if (VendorDto is null)
            await Shell.Current.DisplayAlert("Response",
         "Null state",
         "OK");

        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            IsRefreshing = true;
            var map = _mapper.Map<UpdateVendorsDto>(VendorDto);
            var response = await _vendorService.EditVendor(map);
            await Shell.Current.DisplayAlert("Response",
           $"{response.Message}",
           "OK");

            // VendorDetail checks IsBusy, which is still true here, so this call returns without
            // fetching anything.
            VendorDetail();
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error",
           $"Error msg: {ex.Message}",
           "OK");
        }
        finally
        {

            IsBusy = false;
            IsRefreshing = false;

        }

    }


    [RelayCommand]
    async void Cancel()
    {
        await Shell.Current.GoToAsync("..");
    }
}
