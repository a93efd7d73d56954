// Stand-in for the platform's handlers: the window, the Shell and the pages get handlers that do no
// drawing; the Shell's inflates the current ShellContent and hands pushed pages a handler, as the
// platform's Shell renderer does.
using System.ComponentModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace FenroRo.Device;

public static class Handlers
{
    public static IElementHandler Attach(IElement element, IMauiContext context)
    {
        if (element.Handler is { MauiContext: not null } existing) return existing;
        IElementHandler handler = element switch
        {
            Window => new PhoneWindowHandler(),
            Shell => new PhoneShellHandler(),
            _ => new PhoneViewHandler(),
        };
        handler.SetMauiContext(context);
        element.Handler = handler;
        return handler;
    }
}

public sealed class PhoneWindowHandler : ElementHandler<IWindow, object>
{
    public static readonly PropertyMapper<IWindow, PhoneWindowHandler> Mapper = new()
    {
        [nameof(IWindow.Content)] = (h, w) => { if (w.Content is IView v) Handlers.Attach(v, h.MauiContext!); },
    };
    public PhoneWindowHandler() : base(Mapper) { }
    protected override object CreatePlatformElement() => new();
}

public class PhoneViewHandler : ViewHandler<IView, object>
{
    /// <summary>
    /// The mapper is empty, so no property reaches a platform view, unlike MAUI's view handlers,
    /// which map each property onto one.
    /// </summary>
    public PhoneViewHandler() : base(new PropertyMapper<IView, PhoneViewHandler>()) { }
    protected PhoneViewHandler(IPropertyMapper mapper) : base(mapper) { }
    protected override object CreatePlatformView() => new();
}

public sealed class PhoneShellHandler : PhoneViewHandler
{
    readonly HashSet<object> _hooked = new();
    public PhoneShellHandler() : base(new PropertyMapper<IView, PhoneShellHandler>()) { }
    Shell Shell => (Shell)VirtualView;

    protected override void ConnectHandler(object platformView)
    {
        base.ConnectHandler(platformView);
        Shell.PropertyChanged += OnChanged;
        Shell.Dispatcher.Dispatch(Realize);
    }

    void OnChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Posted, as the platform inflates the new page on a later turn of the UI loop.
        if (e.PropertyName is nameof(Shell.CurrentItem) or nameof(ShellItem.CurrentItem)) Shell.Dispatcher.Dispatch(Realize);
    }

    void Realize()
    {
        var item = Shell.CurrentItem; var section = item?.CurrentItem; var content = section?.CurrentItem;
        Hook(item); Hook(section);
        if (content == null || MauiContext == null) return;
        var page = ((IShellContentController)content).GetOrCreateContent();
        Handlers.Attach(page, MauiContext);
        if (section is IShellSectionController controller && _hooked.Add(controller))
            controller.NavigationRequested += (_, e) =>
            {
                if (e.RequestType is NavigationRequestType.Push or NavigationRequestType.Insert && e.Page is { } p && MauiContext != null)
                    Handlers.Attach(p, MauiContext);
            };
    }

    void Hook(BindableObject? o)
    {
        if (o != null && _hooked.Add(o)) o.PropertyChanged += OnChanged;
    }
}
