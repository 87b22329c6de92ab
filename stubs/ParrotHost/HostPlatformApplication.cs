// Stand-in for the Windows platform application: hands the page the host's microphone and speaker
// in place of the winmm devices, and the MauiApp's services for everything else.
using ParrotBuddyApp.Audio;

namespace ParrotHost;

public sealed class HostPlatformApplication(MauiApp app, Microphone microphone, Speaker speaker)
    : IPlatformApplication, IServiceProvider
{
    public IServiceProvider Services => this;
    public IApplication Application => app.Services.GetRequiredService<IApplication>();

    public object GetService(Type serviceType) =>
        serviceType == typeof(IPcmCapture) ? microphone
        : serviceType == typeof(IPcmPlayback) ? speaker
        : app.Services.GetService(serviceType);
}
