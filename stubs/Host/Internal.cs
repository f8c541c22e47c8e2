// Stand-in for the CAD host's internal services (Autodesk.AutoCAD.Internal): wildcard matching, the text
// window, the host's numbered string table and debug checks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>Matches a text against a wildcard pattern, ignoring case: * any characters, ? one character.</summary>
        public static bool WcMatch(string text, string pattern)
        {
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>The host switches to its text window; the stand-in's command line is always shown.</summary>
        public static void TextScr()
        {
        }
    }

    /// <summary>The host's string table, looked up by number as the host's resource modules serve it.</summary>
    public static class UnmanagedResource
    {
        private const string ResourceModule = "Acad2009X2Res.dll";

        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 226, "\nSelect PDF underlay to clip: " },
            { 227, "\nSelect PDF underlay: " },
            { 229, "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*" },
            { 237, "\nEnter page number or [?]: " },
            { 238, "Enter page(s) to list: " },
            { 239, "No matching pages found in the PDF file." }
        };

        /// <summary>A handle of the named module; zero for a module that the stand-in does not serve.</summary>
        public static IntPtr GetResourceHandle(string dllName)
        {
            return string.Equals(dllName, ResourceModule, StringComparison.OrdinalIgnoreCase) ? new IntPtr(1) : IntPtr.Zero;
        }

        public static string LoadString(IntPtr module, int id)
        {
            string text;
            return module != IntPtr.Zero && strings.TryGetValue(id, out text) ? text : "";
        }
    }

    public static class DebugUtil
    {
        public static void Assert(bool condition, string message)
        {
            Debug.Assert(condition, message);
        }
    }
}
