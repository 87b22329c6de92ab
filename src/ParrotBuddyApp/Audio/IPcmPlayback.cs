namespace ParrotBuddyApp.Audio;

/// <summary>
/// A speaker that pulls 22.05 kHz 16-bit mono samples while it runs; the pull returns how many it
/// gave.
/// </summary>
public interface IPcmPlayback : IDisposable
{
    bool IsRunning { get; }
    void Start(Func<short[], int> pull);
    void Stop();
}
