using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does (the same Scene, loop and commands) on a fresh data folder,
/// and runs typed commands, returning what they printed.
/// </summary>
public static class Harness
{
    // One data folder for the run: emptied for each fresh start and removed when the run ends.
    static readonly string tempPath = Path.Combine(Path.GetTempPath(), "arena-test-" + Environment.ProcessId);

    static Harness()
    {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Empty();
    }

    static string Empty()
    {
        if (Directory.Exists(tempPath))
            Directory.Delete(tempPath, true);
        return tempPath;
    }

    public static string Start(string dataPath = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath ?? Empty());
        Scene.Load();
        return Run("wait 1.5");
    }

    public static string Run(params string[] commands)
    {
        StringWriter writer = new StringWriter();
        TextWriter output = Console.Out, error = Console.Error;
        Console.SetOut(writer);
        Console.SetError(writer);
        try
        {
            foreach (string command in commands)
                Program.Execute(command);
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        Assert.DoesNotContain("exception", writer.ToString());
        Assert.DoesNotContain("error:", writer.ToString());
        return writer.ToString();
    }

    /// <summary>
    /// A first launch: the daily bonus claimed, then Play, the tutorial closed, and the round running.
    /// </summary>
    public static void StartRound(string name = "Tester")
    {
        Run("click Day1", "wait 1.5", "type nameInputField " + name, "click playButton", "click tutorialPanelExit", "wait 1.5");
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    public static PlayerController Player => GameManager.instance.playerInGame;
}

/// <summary>
/// Serves fixed files for the game's server names as an HTTP proxy on this machine, through the
/// http_proxy variable that the WWW stand-in honours.
/// </summary>
public sealed class FileServer : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public readonly List<string> Requests = new List<string>();

    public FileServer()
    {
        listener.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public FileServer Add(string url, string text) => Add(url, Encoding.UTF8.GetBytes(text));

    public FileServer Add(string url, byte[] data)
    {
        files[url] = data;
        return this;
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                using TcpClient client = listener.AcceptTcpClient();
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                string url = reader.ReadLine().Split(' ')[1];
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                string path = url.Split('?')[0];
                lock (Requests)
                    Requests.Add(path);
                bool found = files.TryGetValue(path, out byte[] body);
                body ??= new byte[0];
                byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(head);
                stream.Write(body);
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("http_proxy", null);
        listener.Stop();
    }
}
