using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The tests share the engine's static state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh scene and empty PlayerPrefs, and ends with no error logged.</summary>
public abstract class GameTest : IDisposable
{
    public void Dispose()
    {
        WebServer.Date = null;
        WebServer.Drop = false;
        Assert.Empty(Host.Errors);
    }
}

/// <summary>Drives the game as a player would, through the example's scene and the engine's frames.</summary>
public static class Play
{
    static Dictionary<FieldInfo, object> pristine;

    public static void Fresh(params (string key, object value)[] prefs) => Fresh(false, prefs);

    /// <summary>A new process's state: the engine's, the game's statics, the given PlayerPrefs;
    /// the web is a local server; then the scene loads.</summary>
    public static void Fresh(bool editor, params (string key, object value)[] prefs)
    {
        Host.Reset();
        FieldInfo[] statics = typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).ToArray();
        pristine ??= statics.Where(f => !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (FieldInfo f in statics)
        {
            if (!f.IsInitOnly) f.SetValue(null, pristine[f]);
            else if (f.GetValue(null) is IList list && !list.IsFixedSize) list.Clear();
            else (f.GetValue(null) as IDictionary)?.Clear();
        }
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + WebServer.Port);
        Application.isEditor = editor;
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        }
        Scene.Load();
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static GameController Game => Find<GameController>();
    public static PlayerController Player => Find<PlayerController>();
    public static Enemy Enemy => Find<EnemyManager>().currentEnemy;

    public static void Start()
    {
        EventManager.TriggerGameStart();
        Scene.Frame();
    }

    public static void Swipe(string direction)
    {
        Scene.Swipe(direction);
        Scene.Wait(0.4f);
    }

    public static void Kill() => Swipe(Enemy.debilidad);
    public static void Miss() => Swipe(Scene.Directions.First(d => d != Enemy.debilidad));

    /// <summary>Only the named loot item drops, at every speed; null: none.</summary>
    public static void OnlyLoot(string name)
    {
        foreach (Item item in Find<LootManager>().itemList)
        {
            foreach (ItemChance chance in item.chances) chance.chance = item.name == name ? 100f : 0f;
            item.emergencyChance = 0f;
        }
    }

    /// <summary>Runs frames until the condition holds (a web answer arrives in real time).</summary>
    public static void RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Scene.Frame();
            Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    public static int Count(string analyticsEvent) => UnityEngine.Analytics.Analytics.Events.Count(e => e.Key == analyticsEvent);
}

/// <summary>The web, as a local proxy: it answers every request with a Date header (now, or
/// Date), or drops the connection.</summary>
public static class WebServer
{
    public static string Date;
    public static bool Drop;
    static TcpListener listener;

    public static int Port
    {
        get
        {
            if (listener == null)
            {
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }

    static void Serve()
    {
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                if (Drop) continue;
                string date = Date ?? DateTime.UtcNow.ToString("r");
                byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + date + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
            }
        }
    }
}
