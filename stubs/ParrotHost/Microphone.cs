// Stand-in for the microphone behind WindowsPcmCapture: while started, it delivers the samples it
// is given, then silence, in 441-sample (20 ms) chunks, one a step.
using ParrotBuddyApp.Audio;

namespace ParrotHost;

public sealed class Microphone : IPcmCapture
{
    public const int ChunkSamples = 441;
    readonly Queue<short> _pending = new();
    Action<short[]> _onSamples;

    public bool IsRunning => _onSamples != null;
    public void Start(Action<short[]> onSamples) => _onSamples = onSamples;
    public void Stop() => _onSamples = null;
    public void Dispose() => Stop();

    public void Say(IEnumerable<short> samples)
    {
        foreach (var s in samples) _pending.Enqueue(s);
    }

    public void Step()
    {
        if (_onSamples == null) return;
        var chunk = new short[ChunkSamples];
        for (int i = 0; i < chunk.Length && _pending.Count > 0; i++) chunk[i] = _pending.Dequeue();
        _onSamples(chunk);
    }
}
