using System.IO;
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

    /// <summary>Writes config.cfg (or deletes it when no lines are given), then opens a new Form1.</summary>
    public static Form1 Start(params string[] configLines)
    {
        if (configLines.Length == 0)
            File.Delete(ConfigPath);
        else
            File.WriteAllLines(ConfigPath, configLines);
        return new Form1();
    }

    public static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    public static string Log(Form1 form) => All(form).OfType<TextBox>().Single().Text;
}
