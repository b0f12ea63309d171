/*
 * Shared helpers for the tests: locating the solution root and build folders, starting the game
 * server on a free port, running the Player as a child dotnet process while watching its standard
 * output, and stepping the in-process engine loop until a condition holds or time runs out. The
 * Player and frame helpers poll and stop on timeout; they return what they saw and leave the
 * assertions to callers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace DalleMex.Tests
{
    public static class Run
    {
        /// <summary>
        /// Walks up from the test binaries' folder until DalleMex.sln is found; if it never is, the
        /// directory name becomes null at the file-system root and Path.Combine throws.
        /// </summary>
        public static string Root
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "DalleMex.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        public static string Build(string name)
        {
            // For example, Build("server") gives the "server" folder under DalleMex.Game in the
            // root.
            return Path.Combine(Root, "DalleMex.Game", name);
        }

        public static int FreePort()
        {
            // Binding port 0 lets the system choose a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped before returning, so the port is free only until something
            // else takes it.
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the backend stand-in on a free loopback port.
        /// </summary>
        public static GameServer.Server StartServer(out string baseUrl)
        {
            int port = FreePort();
            // Ends in a slash so callers append relative paths.
            baseUrl = "http://localhost:" + port + "/";
            var server = new GameServer.Server(port);
            server.Start();
            return server;
        }

        /// <summary>
        /// Runs the Player on a build folder until its output satisfies the condition, it exits,
        /// or the time is up; returns what it printed.
        /// </summary>
        public static string Player(string dataPath, string argument, Func<string, bool> until, int seconds = 20)
        {
            // Runs Player.dll from the test output folder, with the build folder as working
            // directory.
            var info = new ProcessStartInfo("dotnet") { WorkingDirectory = dataPath, RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            if (argument != null)
            {
                info.ArgumentList.Add(argument);
            }
            // The Player reads its data from this folder.
            info.Environment["UNITY_DATA_PATH"] = dataPath;
            // A small first generation, so that the GC monitor of a short run sees collections.
            info.Environment["DOTNET_GCgen0size"] = "0x10000";
            var output = new StringBuilder();
            using (Process process = Process.Start(info))
            {
                // The lock keeps appends and the condition check from overlapping; a null line at
                // end of stream adds an empty line.
                process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                process.BeginOutputReadLine();
                Stopwatch watch = Stopwatch.StartNew();
                // Polls every 50 milliseconds; the condition sees all output so far, and callers
                // that pass one always returning false wait for exit or timeout.
                while (!process.HasExited && watch.Elapsed.TotalSeconds < seconds)
                {
                    lock (output)
                    {
                        if (until(output.ToString()))
                        {
                            break;
                        }
                    }
                    Thread.Sleep(50);
                }
                // Reached after the condition held or time ran out.
                if (!process.HasExited)
                {
                    process.Kill();
                }
                process.WaitForExit();
            }
            // Returned whether or not the condition held.
            return output.ToString();
        }

        /// <summary>
        /// Runs engine frames in-process until the condition holds.
        /// </summary>
        public static bool Frames(Func<bool> until, int seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Returns true without running a frame if the condition already holds.
            while (!until())
            {
                // The timeout is checked before each frame, so Frames(() => false, 1) just steps
                // about one second of frames and returns false.
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                // Each frame advances the engine by 0.02 seconds.
                EngineLoop.Frame(0.02f);
                Thread.Sleep(2);
            }
            return true;
        }
    }
}
