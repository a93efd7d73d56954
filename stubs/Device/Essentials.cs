// Stand-in for the phone's part of MAUI Essentials: Preferences kept in a JSON file, AppInfo with the
// app's name and version, a Launcher that prints what it would open, DeviceInfo.
using System.Reflection;
using System.Text.Json;

namespace FenroRo.Device;

public sealed class FilePreferences(string? file) : IPreferences
{
    readonly Dictionary<string, string> _values = file != null && File.Exists(file) && new FileInfo(file).Length > 0
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new()
        : new();

    /// <summary>
    /// sharedName is ignored here, so every name shares one store, unlike MAUI, where each shared
    /// name has its own.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) { lock (_values) return _values.ContainsKey(key); }
    public void Remove(string key, string? sharedName = null) { lock (_values) { _values.Remove(key); Save(); } }
    public void Clear(string? sharedName = null) { lock (_values) { _values.Clear(); Save(); } }
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_values) { _values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? ""; Save(); }
    }
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_values)
            return _values.TryGetValue(key, out var v)
                ? (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
    }
    void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(_values)); }
}

public sealed class PhoneAppInfo : IAppInfo
{
    static readonly AssemblyName App = typeof(FenroRo.App).Assembly.GetName();
    public string PackageName => "com.fenroro.app";
    public string Name => App.Name!;
    public string VersionString => Version.ToString();
    public Version Version => new(App.Version!.Major, App.Version.Minor, App.Version.Build);
    public string BuildString => App.Version!.Revision.ToString();
    /// <summary>
    /// Does nothing here, where MAUI opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

public sealed class PrintingLauncher(Action<string> print) : ILauncher
{
    /// <summary>
    /// Always true here; MAUI asks the platform whether some app can handle the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { print($"[launcher] opening {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(false);
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

public sealed class PhoneDeviceInfo : IDeviceInfo
{
    public string Model => "Headless phone";
    public string Manufacturer => "stubs/Device";
    public string Name => "phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// The platform's sizes for the named font sizes (Caption, Body, Title, ...), in Android's sp.
public sealed class PhoneFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Large => 22,
        NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 14, _ => 14,
    };
}

public static class EssentialsPlug
{
    const BindingFlags Internal = BindingFlags.Static | BindingFlags.NonPublic;

    /// Calls the internal static setter methodName(value) of an Essentials facade.
    static void Set(Type facade, string methodName, object value)
        => facade.GetMethods(Internal).Single(m => m.Name == methodName && m.GetParameters().Length == 1
               && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)).Invoke(null, [value]);

    public static void Install(UiLoop loop, IPreferences preferences, ILauncher launcher)
    {
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new PhoneFontSizes());
        Set(typeof(Preferences), "SetDefault", preferences);
        Set(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
        Set(typeof(Launcher), "SetDefault", launcher);
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        typeof(MainThread).GetMethod("SetCustomImplementation", Internal)!.Invoke(null,
            [(Func<bool>)(() => Thread.CurrentThread == loop.Thread), (Action<Action>)(a => loop.Post(_ => a(), null))]);
    }
}
