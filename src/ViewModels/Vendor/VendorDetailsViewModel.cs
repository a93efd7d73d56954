/*
 * Shows and edits one vendor that Shell navigation passes in under the VendorDto key, which
 * VendorsViewModel supplies when a vendor is picked. VendorDetail reloads the vendor by Id.
 * EditVendor maps it to an update request, sends it, shows the reply and reloads. Both stop on a
 * null vendor or while busy, and both clear IsBusy and IsRefreshing in finally.
 */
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
        // The system-admin role check from the base class runs once, at construction.
        IsSysAdminRole();
    }




    [RelayCommand]
    async void VendorDetail()
    {
        // A null VendorDto is told and nothing is fetched.
        if (VendorDto is null)
        {
            await Shell.Current.DisplayAlert("Response",
          "Null state",
          "OK");
            return;
        }


        if (IsBusy)
            return;


        try
        {
            IsBusy = true;
            IsRefreshing = true;
            // The reply replaces the whole VendorDto, so a call that throws leaves the old vendor
            // shown, along with an error alert.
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
        // As in VendorDetail, a null VendorDto is told and nothing is sent.
        if (VendorDto is null)
        {
            await Shell.Current.DisplayAlert("Response",
         "Null state",
         "OK");
            return;
        }

        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            IsRefreshing = true;
            // AutoMapper builds the update request from VendorDto as it stands when the command
            // runs.
            var map = _mapper.Map<UpdateVendorsDto>(VendorDto);
            var response = await _vendorService.EditVendor(map);
            await Shell.Current.DisplayAlert("Response",
           $"{response.Message}",
           "OK");

            // Fetched here rather than through VendorDetail, which would stop at IsBusy, still true.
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
    async void Cancel()
    {
        // Goes back one level in the Shell navigation stack.
        await Shell.Current.GoToAsync("..");
    }
}
