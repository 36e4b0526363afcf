using Photino.NET;

namespace Kluvan.Desktop;

/// <summary>
/// The desktop client is intentionally thin: it owns a native webview window
/// and loads the standard HTTPS application origin.
/// </summary>
internal static class Program
{
    internal const string StartUrl = "https://app.webclient.example/";

    /// <summary>
    /// Appends four fixed folder names to the given root; the parent of the result receives
    /// startup-error.txt.
    /// </summary>
    internal static string Profile(string root) => Path.Combine([root, "ValnoLix", "Kluvan", "Desktop", "webview"]);

    [STAThread]
    private static int Main(string[] args)
    {
        var root = Profile(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        PhotinoWindow? window = null;
        bool probe = args is ["--probe", _], probeOk = false;
        // Probe mode keeps webview data beside the result file, so its error note also lands in
        // that directory.
        if (probe) root = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[1]))!, "probe-webview");
        if (args is ["--selftest", _])
        {
            // Here root is always the per-user path, since selftest arguments never match the
            // probe pattern.
            var checks = new Dictionary<string, bool>
            {
                ["HTTPS application origin"] = new Uri(StartUrl).Scheme == "https" && new Uri(StartUrl).Host == "app.webclient.example",
                ["User profile is outside installation"] = !root.StartsWith(AppContext.BaseDirectory, StringComparison.OrdinalIgnoreCase),
                ["Native Photino runtime present"] = Directory.GetFiles(AppContext.BaseDirectory, "*Photino.Native*").Length > 0,
                ["Brand assets present"] = File.Exists(Path.Combine(AppContext.BaseDirectory, "logo.png")),
            };
            File.WriteAllLines(args[1], checks.Select(c => (c.Value ? "PASS" : "FAIL") + " " + c.Key)
                .Append(checks.Values.All(x => x) ? "SELFTEST OK (static; native UI testing still required)" : "SELFTEST FAILED"));
            return checks.Values.All(x => x) ? 0 : 1;
        }
        // Both modes need exactly two arguments, so a bare "--probe" returns 2.
        if (args.Length > 0 && !probe) return 2;
        // Must exist before the window uses it as its temporary files path.
        Directory.CreateDirectory(root);
        try
        {
            window = new PhotinoWindow().SetTitle("Kluvan").SetUseOsDefaultSize(false)
                .SetSize(1280, 850).SetMinSize(800, 600).SetResizable(true).SetDevToolsEnabled(false)
                .SetGrantBrowserPermissions(false)
                .SetTemporaryFilesPath(root)
                .SetIconFile(Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "app.ico" : "logo.png"));
            if (probe)
            {
                window.RegisterWebMessageReceivedHandler((_, message) =>
                {
                    if (message != "kluvan.probe.ready") return;
                    probeOk = true;
                    File.WriteAllText(args[1], "PASS native web engine rendered HTML and executed JavaScript\n");
                    // Closing goes through Invoke from a background task, 250 ms after the file is
                    // written.
                    Task.Run(async () => { await Task.Delay(250); window.Invoke(window.Close); });
                });
                window.LoadRawString("<!doctype html><meta charset=utf-8><title>Kluvan engine test</title>" +
                    "<h1>Kluvan engine test</h1><script>window.external.sendMessage('kluvan.probe.ready');</script>");
                // After 20 seconds without the ready message, closing the window releases
                // WaitForClose, which yields exit code 3.
                Task.Run(async () => { await Task.Delay(20000); if (!probeOk) window.Invoke(window.Close); });
            }
            else window.Load(new Uri(StartUrl));
            window.WaitForClose();
            return probe && !probeOk ? 3 : 0;
        }
        catch (Exception ex)
        {
            // GetDirectoryName drops the final "webview" or "probe-webview" segment.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(root)!, "startup-error.txt"),
                "Kluvan Desktop failed to start: " + ex.GetType().Name + ". Contact support@helpdesk.example.\n");
            return 1;
        }
    }
}
