/*
 * Loads the user list on construction and on command, filling the bound collection on the UI
 * thread. Selecting a user opens the details page and passes the item as a navigation parameter. A
 * null result from the service is reported as lack of permission and leaves the list unchanged.
 * The busy flag blocks a reload or a navigation while a load is running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenroRo.Services;
using SharedModels;
using System.Collections.ObjectModel;

namespace FenroRo.ViewModels.Authy
{
    public partial class UsersViewModel : BaseViewModel
    {
        [ObservableProperty]
        bool isRefreshing;
        private readonly IUserService _userService;
        /// <summary>
        /// One instance for the view model's lifetime, so bindings stay attached; each reload
        /// clears and refills it.
        /// </summary>
        public ObservableCollection<DetailedUserDto> Users { get; } = new();

        public UsersViewModel(IUserService userService)
        {
            _userService = userService;
            Title = "User List";
            GetUserList();
        }


        [RelayCommand]
        void GetUserList()
        {
            // Runs on the UI thread, where the bound list is changed; it is not awaited.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // A request made while a load runs is dropped, not queued.
                if (IsBusy)
                    return;
                try
                {
                    IsBusy = true;
                    var result = await _userService.Users();

                    if (result == null)
                    {
                        await Shell.Current.DisplayAlert("Error", "Not Authorize to view this page", "OK");
                        return;
                    }
                    // Clearing before adding makes a reload replace the list rather than append to
                    // it.
                    if (Users.Count != 0)
                    {
                        Users.Clear();
                    }

                    foreach (var res in result)
                    {
                        Users.Add(res);
                    }
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
                }
                finally
                {
                    IsBusy = false;
                    // Reset here even when the load failed or was refused, so any refresh
                    // indicator bound to it stops.
                    IsRefreshing = false;
                   IsAdminRole();

                }
            });
        }

        [RelayCommand]
        async Task GetUserDetails(DetailedUserDto detailedUserDto)
        {
            if (detailedUserDto is null)
                return;
            if (IsBusy)
                return;
            try
            {
                // The key has to be "DetailedUserDto", the query property name the details view
                // model reads.
                await Shell.Current.GoToAsync("UserDetailsPage", true, new Dictionary<string, object>
                {
                    ["DetailedUserDto"] = detailedUserDto
                });
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error", $"Error msg : {ex.Message}", "OK");
            }
        }
    }
}
