/*
 * Contract for announcements: list all, fetch one by id or the latest, create one that returns an
 * AnnouncementDto, and update or delete without a result.
 */
using SharedModels.Announcements;

namespace valbenor.Services
{
    public interface IAnnouncementService
    {
        Task<IEnumerable<AnnouncementDto>> GetAnnouncementsAsync();
        Task<AnnouncementDto> GetAnnouncementByIdAsync(int id);
        Task<AnnouncementDto> CreateAnnouncementAsync(AnnouncementDto announcement);
        Task UpdateAnnouncementAsync(AnnouncementDto announcement);
        Task DeleteAnnouncementAsync(int id);
        Task<AnnouncementDto> GetLatestAnnouncementAsync();
    }
}
