// Stand-in for the Click installer named by the software-list server. Mono runs it as it runs any
// .NET program, so it can be downloaded and started like the real installer. It installs nothing:
// it creates Click's application-data folder, as an installed Click has, and records there the
// arguments it was started with.
using System;
using System.IO;

internal static class Program
{
    private static void Main(string[] args)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "hpclick");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "setup-arguments.txt"), string.Join(" ", args));
    }
}
