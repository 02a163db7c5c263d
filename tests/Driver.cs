using System.IO;
using System.Net;
using System.Net.Sockets;
using Semi_Welvidor_IP;

// Forms under Mono crash when two tests drive them at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Semi_Welvidor_IP.Tests;

/// <summary>
/// Drives Form1 the way a user does: through its own controls, with config.cfg beside the test
/// assembly, where Form1 reads it.
/// </summary>
internal static class Driver
{
    public static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.cfg");

    /// <summary>Writes config.cfg (or deletes it when no lines are given), then opens and shows a new Form1.</summary>
    public static Form1 Start(params string[] configLines)
    {
        if (configLines.Length == 0)
            File.Delete(ConfigPath);
        else
            File.WriteAllLines(ConfigPath, configLines);
        var form = new Form1();
        form.Show();
        return form;
    }

    public static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    public static string Log(Form1 form) => All(form).OfType<TextBox>().Single().Text;

    public static void Click(Control parent, string text) =>
        All(parent).OfType<Button>().Single(b => b.Text == text).PerformClick();

    /// <summary>Clicks a button of the main window; the modal dialog that it opens gets answered by <paramref name="answer"/>.</summary>
    public static void Click(Form1 form, string text, Action<Form> answer)
    {
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
            if (dialog != null)
            {
                timer.Stop();
                answer(dialog);
            }
        };
        timer.Start();
        Click(form, text);
    }

    /// <summary>Pumps the message loop until the log holds <paramref name="text"/> or the time is up, and returns the log.</summary>
    public static string WaitForLog(Form1 form, string text, int seconds = 3)
    {
        var deadline = DateTime.Now.AddSeconds(seconds);
        while (!Log(form).Contains(text) && DateTime.Now < deadline)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return Log(form);
    }

    public static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }
}

/// <summary>Plays the turnstile controller on a free loopback port; a null status never answers.</summary>
internal sealed class Device : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    public readonly List<string> Requests = new List<string>();
    public string Address { get; } = $"127.0.0.1:{Driver.FreePort()}";

    public Device(HttpStatusCode? status = HttpStatusCode.OK)
    {
        listener.Prefixes.Add($"http://{Address}/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                lock (Requests)
                    Requests.Add($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery}");
                if (status != null)
                {
                    context.Response.StatusCode = (int)status;
                    context.Response.Close();
                }
            }
        });
    }

    public void Dispose() => listener.Close();
}
