using NAudio.Wave;
using ParrotBuddyApp.Audio;

namespace ParrotBuddyApp.Platforms.Windows;

/// <summary>
/// Windows PCM playback of the parrot voice via NAudio. Pulls samples from
/// the supplied function into a small wave buffer.
/// </summary>
public sealed class WindowsPcmPlayback : IPcmPlayback
{
    WaveOutEvent _waveOut;
    PullWaveProvider _provider;

    public bool IsRunning => _waveOut != null;

    public void Start(Func<short[], int> pull)
    {
        Stop();
        _provider = new PullWaveProvider(pull);
        // An 80 ms latency trades a short delay for fewer dropouts.
        var waveOut = new WaveOutEvent { DesiredLatency = 80 };
        waveOut.Init(_provider);
        waveOut.Play();
        _waveOut = waveOut;
    }

    public void Stop()
    {
        if (_waveOut == null) return;
        try { _waveOut.Stop(); } catch { }
        _waveOut.Dispose();
        _waveOut = null;
        _provider = null;
    }

    public void Dispose() => Stop();

    /// <summary>
    /// Pulls processed samples from the supplied function into the playback
    /// buffer. End-of-clips (pull returns 0) is padded with silence so the
    /// device keeps running.
    /// </summary>
    sealed class PullWaveProvider : IWaveProvider
    {
        readonly Func<short[], int> _pull;
        readonly short[] _scratch = new short[1024];

        /// <summary>
        /// This must match the capture format, or playback pitch and speed change.
        /// </summary>
        public WaveFormat WaveFormat { get; } = new(22050, 16, 1);

        public PullWaveProvider(Func<short[], int> pull) => _pull = pull;

        public int Read(byte[] buffer, int offset, int count)
        {
            // count is in bytes; each 16-bit mono sample takes two.
            int needed = count / 2;
            int produced = 0;
            while (produced < needed)
            {
                int want = Math.Min(_scratch.Length, needed - produced);
                Array.Clear(_scratch, 0, want);
                var chunk = want == _scratch.Length ? _scratch : new short[want];

                int got = _pull(chunk);
                if (got <= 0)
                {
                    // When the source runs dry, the rest of the buffer is filled with silence.
                    Array.Clear(buffer, offset + produced * 2, (needed - produced) * 2);
                    break;
                }
                Buffer.BlockCopy(chunk, 0, buffer, offset + produced * 2, got * 2);
                produced += got;
            }
            // Always returning count keeps NAudio from treating a short read as end of stream and
            // stopping.
            return count;
        }
    }
}
