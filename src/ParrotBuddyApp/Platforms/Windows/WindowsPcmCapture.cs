/*
 * Records microphone audio on Windows through NAudio's WaveInEvent at 22,050 Hz, 16-bit mono, in
 * 20 ms buffers, and passes each buffer to a caller's callback as a new short array. Start stops
 * any earlier session first, and Stop unhooks the handler before stopping and disposing the
 * device.
 */
using NAudio.Wave;
using ParrotBuddyApp.Audio;

namespace ParrotBuddyApp.Platforms.Windows;

/// <summary>
/// Windows PCM microphone grab via NAudio (WaveIn). Fires small
/// callbacks at 22.05 kHz 16-bit mono.
/// </summary>
public sealed class WindowsPcmCapture : IPcmCapture
{
    WaveInEvent _waveIn;
    Action<short[]> _onSamples;

    public bool IsRunning => _waveIn != null;

    public void Start(Action<short[]> onSamples)
    {
        Stop();
        _onSamples = onSamples;
        var waveIn = new WaveInEvent
        {
            WaveFormat = new WaveFormat(22050, 16, 1),
            BufferMilliseconds = 20
        };
        waveIn.DataAvailable += OnData;
        waveIn.StartRecording();
        // The field is set only after recording starts, so IsRunning stays false if StartRecording
        // throws.
        _waveIn = waveIn;
    }

    public void Stop()
    {
        if (_waveIn == null) return;
        _waveIn.DataAvailable -= OnData;
        try { _waveIn.StopRecording(); } catch { }
        _waveIn.Dispose();
        _waveIn = null;
        _onSamples = null;
    }

    public void Dispose() => Stop();

    void OnData(object sender, WaveInEventArgs e)
    {
        // Each sample takes two bytes, so a full 20 ms buffer of 882 bytes gives 441 samples.
        int n = e.BytesRecorded / 2;
        if (n <= 0) return;
        var s = new short[n];
        Buffer.BlockCopy(e.Buffer, 0, s, 0, n * 2);
        _onSamples?.Invoke(s);
    }
}
