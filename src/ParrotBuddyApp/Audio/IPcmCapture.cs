namespace ParrotBuddyApp.Audio;

/// <summary>
/// A microphone that hands 22.05 kHz 16-bit mono samples to a callback while it runs.
/// </summary>
public interface IPcmCapture : IDisposable
{
    bool IsRunning { get; }
    void Start(Action<short[]> onSamples);
    void Stop();
}
