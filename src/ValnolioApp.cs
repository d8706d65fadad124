/*
 * Runs an HTML app embedded in the assembly in a Microsoft Edge app-mode window, or writes that
 * HTML to a file when run with "--export-html <path>". Main copies the resource into a per-user
 * folder, then starts Edge with its own profile directory there. FindEdge supplies the browser
 * path, and any exception is shown in an error box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

internal static class ValnolioApp
{
    [STAThread]
    static void Main(string[] args)
    {
        try
        {
            // Export mode needs exactly two arguments, so it skips the Edge lookup and folder
            // setup.
            if (args.Length == 2 && args[0] == "--export-html")
            {
                using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream("Valnolio.html"))
                using (FileStream output = File.Create(args[1]))
                    input.CopyTo(output);

                return;
            }

            string edge = FindEdge();
            if (edge == null)
            {
                MessageBox.Show(
                    "이 프로그램에는 Microsoft Edge가 필요합니다. Edge 설치 후 다시 실행해 주세요.",
                    "VALNOLIO",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "VALNOLIO",
                "MemoCalculator");
            Directory.CreateDirectory(folder);

            string html = Path.Combine(folder, "app.html");
            byte[] appBytes;
            using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream("Valnolio.html"))
            using (MemoryStream buffer = new MemoryStream())
            {
                input.CopyTo(buffer);
                appBytes = buffer.ToArray();
            }

            // Comparing the Base64 forms compares the full bytes, so the file is rewritten only
            // when it is missing or its contents differ from the embedded resource.
            if (!File.Exists(html) ||
                Convert.ToBase64String(File.ReadAllBytes(html)) != Convert.ToBase64String(appBytes))
                File.WriteAllBytes(html, appBytes);

            // The separate user-data directory keeps this window's browser profile apart from the
            // user's normal Edge profile.
            string profile = Path.Combine(folder, "BrowserData");
            ProcessStartInfo start = new ProcessStartInfo(edge);
            // AbsoluteUri turns the local path into a file URI for --app, and the quotes keep
            // paths that contain spaces as one argument.
            start.Arguments =
                "--app=\"" + new Uri(html).AbsoluteUri + "\"" +
                " --user-data-dir=\"" + profile + "\"" +
                " --window-size=1360,940" +
                " --no-first-run" +
                " --no-default-browser-check";
            start.UseShellExecute = false;
            Process.Start(start);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "프로그램을 실행하지 못했습니다.\n" + ex.Message,
                "VALNOLIO",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Tries the 32-bit Program Files folder, then Program Files, then local app data, and returns
    /// the first msedge.exe found, or null if none exists.
    /// </summary>
    static string FindEdge()
    {
        string[] roots =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
        };

        foreach (string root in roots)
        {
            string path = Path.Combine(root, "Microsoft", "Edge", "Application", "msedge.exe");
            if (File.Exists(path)) return path;
        }

        return null;
    }
}
