/*
 * Finds the sample tree, copies it to a temp folder and runs the built program as a child process,
 * returning its standard output and exit code. Parallel tests are turned off for the whole
 * assembly because tests redirect the process-wide Console.Out.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegParamCollect.Tests
{
    /// <summary>
    /// Starts the built RegParamCollect.dll as its own process (BucketIndex is a process-wide
    /// singleton) on a temp copy of stubs/SampleRoot or on a tree the test writes.
    /// </summary>
    static class RunProgram
    {
        public static string SampleRoot
        {
            get
            {
                // Climbs from the test binary folder until a parent holds stubs/SampleRoot.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "SampleRoot")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "stubs", "SampleRoot");
            }
        }

        /// <summary>Copies the sample root, without generated files, to a new temp folder.</summary>
        public static string CopySample()
        {
            string dest = Path.Combine(Path.GetTempPath(), "rpc-" + Guid.NewGuid().ToString("N"));
            foreach (string f in Directory.GetFiles(SampleRoot, "*", SearchOption.AllDirectories))
            {
                // Files named canopyAuto* are the program's output, so they are left out and each
                // copy starts without them.
                if (Path.GetFileName(f).StartsWith("canopyAuto")) continue;
                string target = Path.Combine(dest, Path.GetRelativePath(SampleRoot, f));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target);
            }
            return dest;
        }

        public static int Run(out string output, params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            // Helper's assembly is the program itself, run through dotnet with the given
            // arguments.
            psi.ArgumentList.Add(typeof(Helper).Assembly.Location);
            foreach (string a in args) psi.ArgumentList.Add(a);
            using (Process p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public static string Read(string root, string relPath)
        {
            return File.ReadAllText(Path.Combine(root, relPath));
        }

        public const string ParamsH = "Core/Inc/canopyAutoParams.h";
        public const string UsercfgC = "Drivers/BSP/Feature/canopyAuto_usercfg.c";
    }
}
