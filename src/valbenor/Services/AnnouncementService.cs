/*
 * Calls the server's Announcement API to read, create, update and delete announcements. Each
 * method creates its own HttpClient and passes it through FenroRo.App.CheckLoginStatus for the
 * base address and bearer header. It then sends one request to a path relative to that base and
 * disposes the client.
 */
using SharedModels.Announcements;
using System.Net.Http.Json;

namespace valbenor.Services;
public class AnnouncementService : IAnnouncementService
{
    public async Task<AnnouncementDto?> GetLatestAnnouncementAsync()
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        // GetFromJsonAsync throws on a non-success status; null comes only from a JSON null body.
        return await httpClient.GetFromJsonAsync<AnnouncementDto>("api/Announcement/GetLatestAnnouncementAsync");
    }
    public async Task<IEnumerable<AnnouncementDto>> GetAnnouncementsAsync()
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        return await httpClient.GetFromJsonAsync<IEnumerable<AnnouncementDto>>("api/Announcement/GetAllAnnouncements");
    }
    public async Task<AnnouncementDto?> GetAnnouncementByIdAsync(int id)
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        return await httpClient.GetFromJsonAsync<AnnouncementDto>($"api/Announcement/GetAnnouncementById/{id}");

    }
    public async Task<AnnouncementDto?> CreateAnnouncementAsync(AnnouncementDto announcement)
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        var response = await httpClient.PostAsJsonAsync("api/Announcement/CreateAnnouncement", announcement);
        // This throws before the body is read, so a failed create never returns a parsed
        // announcement.
        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<AnnouncementDto>();
    }
    public async Task UpdateAnnouncementAsync(AnnouncementDto announcement)
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        // The route id is taken from the DTO itself, so announcement.Id must name the record being
        // replaced.
        var response = await httpClient.PutAsJsonAsync($"api/Announcement/UpdateAnnouncement/{announcement.Id}", announcement);
        response.EnsureSuccessStatusCode();
    }
    public async Task DeleteAnnouncementAsync(int id)
    {
        using var httpClient = new HttpClient();
        await FenroRo.App.CheckLoginStatus(httpClient);

        // The response body is ignored; only the status code is checked.
        var response = await httpClient.DeleteAsync($"api/Announcement/DeleteAnnouncement/{id}");
        response.EnsureSuccessStatusCode();
    }
}
