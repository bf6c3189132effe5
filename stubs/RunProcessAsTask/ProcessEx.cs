// Stand-in for the RunProcessAsTask package (not served by the package registry): only the members
// that Install/ValrizoAppInstaller calls. It really starts the process and awaits its exit.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RunProcessAsTask
{
    public static class ProcessEx
    {
        /// <summary>
        /// Starts the process with its output redirected (the encodings set on startInfo need that)
        /// and completes when it has exited and its output has been read to the end.
        /// </summary>
        public static async Task<ProcessResults> RunAsync(ProcessStartInfo startInfo)
        {
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            var standardOutput = new List<string>();
            using var process = new Process { StartInfo = startInfo };
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (standardOutput)
                        standardOutput.Add(e.Data);
            };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            await process.WaitForExitAsync();

            return new ProcessResults(process.ExitCode, standardOutput.ToArray());
        }
    }

    public class ProcessResults
    {
        public ProcessResults(int exitCode, string[] standardOutput)
        {
            ExitCode = exitCode;
            StandardOutput = standardOutput;
        }

        public int ExitCode { get; }

        /// <summary>
        /// The lines that the process wrote to its standard output, in order.
        /// </summary>
        public string[] StandardOutput { get; }
    }
}
