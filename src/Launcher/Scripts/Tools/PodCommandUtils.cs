/*
 * Process helpers for the launcher. GrantAccessControl runs chmod -R 755 on a folder and blocks
 * until chmod exits. QuoteArgument wraps a value in double quotes for use in process argument
 * strings.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Path = System.IO.Path;

namespace Launcher.Scripts.Tools
{
    public static class PodCommandUtils
    {
        public static void GrantAccessControl(string folderPath)
        {
            var startinfo = new ProcessStartInfo
            {
                FileName = "/bin/chmod",
                Arguments = $"-R 755 {QuoteArgument(folderPath)}",
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(folderPath),
                CreateNoWindow = true
            };

            var p = new Process
            {
                StartInfo = startinfo
            };

            p.OutputDataReceived += (sender, args) => { Debug.Log(args.Data); };
            p.ErrorDataReceived += (sender, args) => { Debug.LogError(args.Data); };
            p.Start();
            // Blocks the calling thread until chmod finishes.
            p.WaitForExit();
        }

        internal static string QuoteArgument(string value)
        {
            // Embedded quotes are backslash-escaped, and null becomes an empty quoted string. For
            // example, my "dir" becomes "my \"dir\"", and null becomes "".
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
