/*
 * Lists vendors and opens the detail page for a chosen one. GetVendorList loads on the main thread
 * and refills Vendors, with an alert on a null reply. GetVendorDetails navigates to the detail
 * route, passing the vendor under the key VendorDetailsViewModel reads.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels.Vendor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FenroRo.ViewModels.Vendor;

public partial  class VendorsViewModel : BaseViewModel
{
    #region Props
    /// <summary>
    /// Get-only and never replaced, so bound views keep one instance while each load changes its
    /// contents in place.
    /// </summary>
    public ObservableCollection<VendorDto> Vendors { get;  } = new ObservableCollection<VendorDto>();

     [ObservableProperty]
    bool isRefreshing;

    
    private readonly IVendorService _vendorService;
    #endregion
    public VendorsViewModel(IVendorService vendorService)
    {
        _vendorService = vendorService;
        Title = "Vendor List";
        // The constructor starts the first load without waiting; Vendors fills in later on the UI
        // thread.
        GetVendorList();
    }

    #region Commands
    [RelayCommand]
     void GetVendorList()
    {
    
        // The work runs on the UI thread, so alerts and collection changes happen there, and the
        // command finishes before loading ends.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // The busy check runs inside the queued action, so a load asked for while another is
            // running is dropped once it reaches the main thread.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                var vendorList = await _vendorService.Vendors();

               
                if (vendorList == null)
                {
                    await Shell.Current.DisplayAlert("Error", "Not Authorize to view this page", "OK");
                }
                else
                {
                    // Old items are cleared only for a non-empty result: a reply of 3 vendors
                    // replaces the list with those 3, while an empty reply keeps what was shown
                    // before.
                    if (vendorList.Count != 0)
                    {
                        Vendors.Clear();
                    }


                    foreach (var vendor in vendorList)
                        Vendors.Add(vendor);


                }

             
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
            }
            finally
            {
                // Also clears the refresh flag and runs the base-class admin role check again
                // after every load, whether it succeeded or failed.
                IsBusy = false;
                IsRefreshing = false;
                IsAdminRole();
            }
        });
       
    }

    [RelayCommand]
    async Task GetVendorDetails(VendorDto vendorDto)
    {
        if (vendorDto is null)
            return;

        if (IsBusy)
            return;

        try
        {
            // IsBusy is not set during navigation. The dictionary key must match the QueryProperty
            // name on VendorDetailsViewModel.
            await Shell.Current.GoToAsync($"VendorsDetailsPage", 
                true, 
                new Dictionary<string, object>()
                {
                { "VendorDto", vendorDto },
                });
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
        }

    }
    #endregion
}
