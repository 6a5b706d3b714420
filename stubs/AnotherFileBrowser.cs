// Stand-in for AnotherFileBrowser (the Windows file dialog): the console asks for the path.
using System;

namespace AnotherFileBrowser.Middleware { }

namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string filter;
        public int filterIndex;
    }

    public class FileBrowser
    {
        // The next input line (given by the start)
        internal static Func<string> readLine = Console.ReadLine;

        public void OpenFileBrowser(BrowserProperties browserProperties, Action<string> filepath) => Ask("a file", browserProperties, filepath);

        public void OpenFolderBrowser(BrowserProperties browserProperties, Action<string> folderpath) => Ask("a folder", browserProperties, folderpath);

        // An empty line cancels, as closing the dialog does
        static void Ask(string what, BrowserProperties properties, Action<string> callback)
        {
            Console.WriteLine($"[dialog] choose {what} ({properties.filter}): type its path, or an empty line to cancel");
            string path = readLine()?.Trim();
            if (!string.IsNullOrEmpty(path))
                callback(path);
        }
    }
}
