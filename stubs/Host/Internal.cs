// Stand-in for the CAD host's internal services (Autodesk.AutoCAD.Internal): wildcard matching, the text
// window, the host's numbered string table and debug checks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>
        /// Matches a text against a wildcard pattern, ignoring case: * any characters, ? one character,
        /// # a digit, @ a letter, [...] one of a set, a leading ~ negates, commas separate alternatives
        /// and a back quote takes the next character literally.
        /// </summary>
        public static bool WcMatch(string text, string pattern)
        {
            foreach (string alternative in pattern.Split(','))
            {
                bool negate = alternative.StartsWith("~", StringComparison.Ordinal) && alternative.Length > 1;
                var regex = new StringBuilder("^");
                string body = negate ? alternative.Substring(1) : alternative;
                for (int i = 0; i < body.Length; i++)
                {
                    char c = body[i];
                    if (c == '`' && i + 1 < body.Length)
                        regex.Append(Regex.Escape(body[++i].ToString()));
                    else if (c == '*')
                        regex.Append(".*");
                    else if (c == '?')
                        regex.Append('.');
                    else if (c == '#')
                        regex.Append("[0-9]");
                    else if (c == '@')
                        regex.Append("[A-Za-z]");
                    else if (c == '[' && body.IndexOf(']', i + 1) > i + 1)
                    {
                        int end = body.IndexOf(']', i + 1);
                        string set = body.Substring(i + 1, end - i - 1);
                        regex.Append(set.StartsWith("~", StringComparison.Ordinal) ? "[^" + Regex.Escape(set.Substring(1)) + "]" : "[" + Regex.Escape(set) + "]");
                        i = end;
                    }
                    else
                        regex.Append(Regex.Escape(c.ToString()));
                }
                if (Regex.IsMatch(text, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) != negate)
                    return true;
            }
            return false;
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
