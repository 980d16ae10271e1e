/*
 * Turns an arbitrary string into a file name by replacing each character that is invalid in file
 * names on the current platform with an underscore.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;

namespace Renrenex.Shared
{
    public static class FileExtentions
    {

        public static string ToSafeFileName(this string fileName)
        {
            string invalid = new string(Path.GetInvalidFileNameChars());
            // The invalid characters are escaped inside a character class, so characters that are
            // special in regular expressions are matched literally.
            Regex invalidRegex = new Regex("[" + Regex.Escape(invalid) + "]");

            string safe = invalidRegex.Replace(fileName, "_");
            // Whitespace is trimmed before dots, so " report.. " becomes "report". Leading dots
            // are removed too.
            safe = safe.Trim().Trim('.'); // remove . as last char is bad
            // Caps the result at 255 characters. An empty or all-dot input returns an empty
            // string.
            if (safe.Length > 255)
                safe = safe.Substring(0, 255);
            return safe;
        }

    }
}
