// Stand-in for the Android APIs that Services/SmsService.cs calls (content resolver, cursor, current
// activity, SMS permission). The SMS inbox is a JSON file of rows (_id, thread_id, address, person,
// date in ms since the epoch, body, type) whose path the phone stand-in sets in InboxFile.
using System.Text.Json;

namespace Android.Net
{
    public sealed class Uri
    {
        public string Path { get; }
        private Uri(string path) => Path = path;
        public static Uri Parse(string path) => new(path);
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
    }
}

namespace Android.Content
{
    using Android.Database;

    public sealed class ContentResolver
    {
        public static string InboxFile { get; set; }

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.Path != "content://sms/inbox")
                throw new ArgumentException("Unknown content uri " + uri.Path);
            var rows = new List<string[]>();
            if (!string.IsNullOrEmpty(InboxFile) && File.Exists(InboxFile))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(InboxFile));
                foreach (var row in doc.RootElement.EnumerateArray())
                    rows.Add(projection.Select(c => row.TryGetProperty(c, out var v)
                        ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null).ToArray());
            }
            return new ListCursor(projection, rows);
        }

        sealed class ListCursor(string[] columns, List<string[]> rows) : ICursor
        {
            int _position = -1;
            public bool MoveToFirst() { _position = 0; return rows.Count > 0; }
            public bool MoveToNext() => ++_position < rows.Count;
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public string GetString(int columnIndex) => rows[_position][columnIndex];
            public void Dispose() => rows.Clear();
        }
    }
}

namespace Android.App
{
    public class Activity
    {
        public Android.Content.ContentResolver ContentResolver { get; } = new();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    // Shadows Essentials' types of the same names, which on plain net10.0 lack CurrentActivity or throw.
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; } = new();
    }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public sealed class Sms : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);
        public static bool ShouldShowRationale<T>() where T : BasePermission, new() => false;
    }
}
