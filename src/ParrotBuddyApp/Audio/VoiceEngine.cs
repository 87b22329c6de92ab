namespace ParrotBuddyApp.Audio;

/// <summary>
/// The parrot's voice: listens for a voice, records it until a short pause, then plays it back
/// through the current effect. Time is counted in samples at the devices' 22.05 kHz, never by the
/// clock.
/// </summary>
public sealed class VoiceEngine
{
    const int SampleRate = 22050;
    // Speech chunks run about 2,000 to 9,000 RMS, a quiet room under 500.
    const float VoiceThreshold = 1000f;
    const float SilenceThreshold = 500f;
    const int PauseSamples = SampleRate * 7 / 10;
    const int MaxTakeSamples = SampleRate * 20;

    // The capture's callback, the playback's pull and the page's frames run on different threads.
    readonly object _lock = new();
    readonly IPcmCapture _capture;
    readonly IPcmPlayback _playback;
    readonly List<short> _take = new();
    short[] _reply;
    int _replyPos;
    int _silentSamples;
    VoiceState _state;
    float _level;
    Effects _effect;
    double _volume = 1;

    public VoiceEngine(IPcmCapture capture, IPcmPlayback playback)
    {
        _capture = capture;
        _playback = playback;
    }

    public bool IsListening => _capture.IsRunning;
    public VoiceState State { get { lock (_lock) return _state; } }
    public float Level { get { lock (_lock) return _level; } }
    public Effects CurrentEffect { get { lock (_lock) return _effect; } set { lock (_lock) _effect = value; } }
    public double Volume { get { lock (_lock) return _volume; } set { lock (_lock) _volume = value; } }

    public void Start()
    {
        _capture.Stop();
        _playback.Stop();
        _capture.Start(OnSamples);
        _playback.Start(Pull);
    }

    void OnSamples(short[] samples)
    {
        lock (_lock)
        {
            // The parrot does not hear itself.
            if (_state == VoiceState.Play) return;
            _level = Rms(samples, samples.Length);
            if (_state == VoiceState.Idle)
            {
                if (_level < VoiceThreshold) return;
                _state = VoiceState.Record;
                _take.Clear();
            }
            _take.AddRange(samples);
            _silentSamples = _level < SilenceThreshold ? _silentSamples + samples.Length : 0;
            if (_silentSamples >= PauseSamples || _take.Count >= MaxTakeSamples)
                Render(Math.Min(_take.Count, MaxTakeSamples) - _silentSamples);
        }
    }

    /// <summary>
    /// Resamples the take, leaving out its closing silence: a faster rate plays it higher and
    /// shorter.
    /// </summary>
    void Render(int length)
    {
        double rate = _effect == Effects.FunnyMonster ? 0.7 : 1.5;
        _reply = new short[(int)(length / rate)];
        for (int i = 0; i < _reply.Length; i++)
        {
            double pos = i * rate;
            int j = (int)pos;
            int next = Math.Min(j + 1, length - 1);
            _reply[i] = (short)(_take[j] + (_take[next] - _take[j]) * (pos - j));
        }
        _replyPos = 0;
        _silentSamples = 0;
        _state = VoiceState.Play;
    }

    int Pull(short[] buffer)
    {
        lock (_lock)
        {
            if (_state != VoiceState.Play) return 0;
            int n = Math.Min(buffer.Length, _reply.Length - _replyPos);
            if (n == 0)
            {
                _state = VoiceState.Idle;
                return 0;
            }
            for (int i = 0; i < n; i++)
                buffer[i] = (short)(_reply[_replyPos + i] * _volume);
            _replyPos += n;
            _level = Rms(buffer, n);
            return n;
        }
    }

    static float Rms(short[] samples, int count)
    {
        double sum = 0;
        for (int i = 0; i < count; i++) sum += samples[i] * (double)samples[i];
        return (float)Math.Sqrt(sum / count);
    }
}
