// Stand-in for the Windows app's start: runs Parrot Buddy's page on a voice file in place of the
// microphone, writes what the parrot said and a frame of its screen.
using System.Diagnostics;
using NAudio.Wave;
using ParrotHost;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: ParrotHost VOICE.wav REPLY.wav SCREEN.png [volume 0-1] [effect-button clicks]");
    return 2;
}
short[] voice;
try
{
    using var reader = new WaveFileReader(args[0]);
    var format = reader.WaveFormat;
    if (format.Encoding != WaveFormatEncoding.Pcm || format.SampleRate != 22050 || format.BitsPerSample != 16 || format.Channels != 1)
        throw new FormatException($"it is {format}, not 22050 Hz mono 16-bit PCM");
    var bytes = new byte[reader.Length];
    voice = new short[reader.Read(bytes, 0, bytes.Length) / 2];
    Buffer.BlockCopy(bytes, 0, voice, 0, voice.Length * 2);
}
catch (Exception e) when (e is IOException or FormatException)
{
    Console.Error.WriteLine($"cannot read {args[0]}: {e.Message}");
    return 1;
}

var host = new Host();
var status = host.Find<Label>("StatusLabel");
var canvas = host.Find<SKCanvasView>("ParrotCanvas");
if (args.Length > 3) host.Find<Slider>("VolumeSlider").Value = double.Parse(args[3]);
for (int i = args.Length > 4 ? int.Parse(args[4]) : 0; i > 0; i--) host.Find<Button>("EffectButton").SendClicked();
Console.WriteLine($"0.00s  {status.Text}");

bool screenSaved = false;
int replyFrames = 0;
canvas.PaintSurface += (_, e) =>
{
    // A frame a tenth of a second into the first reply, with its flash, rings and sparks.
    if (screenSaved || status.Text != "Talking back!" || ++replyFrames < 5) return;
    using var data = e.Surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100);
    File.WriteAllBytes(args[2], data.ToArray());
    screenSaved = true;
};

host.TapParrot();
host.Microphone.Say(voice);
var clock = Stopwatch.StartNew();
string shown = status.Text;
int replies = 0;
double voiceEnd = voice.Length / 22050.0;
for (int step = 1; ; step++)
{
    double time = step * 0.02;
    while (clock.Elapsed.TotalSeconds < time) Thread.Sleep(1);
    host.Step();
    if (status.Text != shown) Console.WriteLine($"{time:0.00}s  {shown = status.Text}");
    for (; replies < host.Speaker.Replies.Count; replies++)
        Console.WriteLine($"{time:0.00}s  reply {replies + 1} starts");
    if (time >= voiceEnd + 2 && shown == "Listening...") break;
}

using (var writer = new WaveFileWriter(args[1], new WaveFormat(22050, 16, 1)))
    foreach (var reply in host.Speaker.Replies)
    {
        Console.WriteLine($"reply of {reply.Count / 22050.0:0.00}s");
        writer.WriteSamples(reply.ToArray(), 0, reply.Count);
    }
Console.WriteLine($"voice {voiceEnd:0.00}s; {replies} replies written to {args[1]}; screen {(screenSaved ? "saved to " + args[2] : "not saved: no reply")}");

host.Find<Button>("HowToPlayButton").SendClicked();
host.Step();
var opened = host.Page.Navigation.NavigationStack[^1];
Console.WriteLine($"How to Play opens \"{opened.Title}\":");
foreach (var label in opened.GetVisualTreeDescendants().OfType<Label>()) Console.WriteLine($"  {label.Text}");
return 0;
