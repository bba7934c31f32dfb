using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using LEGODeviceUnitySDK;
using Newtonsoft.Json.Linq;
using Xunit;

// The plug-in's logger and engine dispatcher are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuareNex.Tests
{
  /// <summary>
  /// A socat pty pair with the plug-in on one end, as the engine creates it, and the test playing
  /// the hub on the other; records the engine callbacks.
  /// </summary>
  public sealed class HubSide : IDisposable
  {
    private const int TimeoutMs = 5000;
    private readonly Process socat;
    private readonly StreamWriter writer;
    private readonly BlockingCollection<String> received = new BlockingCollection<String>();
    private readonly BlockingCollection<String> callbacks = new BlockingCollection<String>();

    public global::QuareNex.Wrapper.QuareNex App { get; private set; }

    public HubSide()
    {
      var path = Path.Combine(Path.GetTempPath(), "quarenex-test-" + Guid.NewGuid().ToString("N"));
      socat = Process.Start("socat", $"pty,raw,echo=0,link={path}-app pty,raw,echo=0,link={path}-hub");
      for (int i = 0; i < 100 && !(File.Exists(path + "-app") && File.Exists(path + "-hub")); i++)
      {
        Thread.Sleep(50);
      }
      var reader = new StreamReader(new FileStream(path + "-hub", FileMode.Open, FileAccess.Read));
      new Thread(() =>
      {
        try
        {
          for (String line; (line = reader.ReadLine()) != null;)
          {
            received.Add(line);
          }
        }
        catch (IOException)
        {
        }
      }) { IsBackground = true }.Start();
      writer = new StreamWriter(new FileStream(path + "-hub", FileMode.Open, FileAccess.Write)) { AutoFlush = true, NewLine = "\n" };

      App = new global::QuareNex.Wrapper.QuareNex(path + "-app", action => action());
      App.DeviceManagerWrapper.UnityDeviceManagerDelegate = Recorder.Create<ILEGODeviceManagerNativeDelegate>(callbacks);
      App.DeviceWrapper.UnityDeviceDelegate = Recorder.Create<ILEGODeviceNativeDelegate>(callbacks);
      App.ServiceWrapper.UnityServiceDelegate = Recorder.Create<ILEGOServiceNativeDelegate>(callbacks);
    }

    /// <summary>
    /// Sends a line as the hub.
    /// </summary>
    public void Send(String line)
    {
      writer.WriteLine(line);
    }

    /// <summary>
    /// Asserts that the next line the plug-in sent is this one.
    /// </summary>
    public void Expect(String line)
    {
      String sent;
      Assert.True(received.TryTake(out sent, TimeoutMs), "no line sent, expected " + line);
      Assert.Equal(line, sent);
    }

    /// <summary>
    /// Asserts that the next engine callback is this one, and returns its JSON.
    /// </summary>
    public JObject Next(String callback)
    {
      String call;
      Assert.True(callbacks.TryTake(out call, TimeoutMs), "no callback, expected " + callback);
      var parts = call.Split(' ', 2);
      Assert.Equal(callback, parts[0]);
      return JObject.Parse(parts[1]);
    }

    /// <summary>
    /// Asserts that no engine callback comes within a short while.
    /// </summary>
    public void NoCallback()
    {
      String call;
      Assert.False(callbacks.TryTake(out call, 300), "unexpected callback " + call);
    }

    /// <summary>
    /// Lets the plug-in see hub1 and connects it with the IO the lines name, answering the default
    /// formats; leaves no callback or sent line behind.
    /// </summary>
    public void Connect(params String[] attachedLines)
    {
      App.DeviceManagerWrapper.Scan();
      Expect("SCAN");
      Send("DEVICE hub1 1 3 0 Hub One");
      Next("DeviceDidAppear");
      App.DeviceManagerWrapper.ConnectToDevice("hub1");
      Expect("CONNECT hub1");
      Send("CONNECTED hub1 1.0 2.0 3.0 Maker");
      Next("DeviceDidChangeState");
      Next("DeviceDidChangeState");
      foreach (var line in attachedLines)
      {
        Send(line);
        Next("DidAddService");
        var type = line.Split(' ')[4];
        if (type != "1" && type != "5")
        {
          String input;
          Assert.True(received.TryTake(out input, TimeoutMs), "no INPUT for " + line);
          Send("FORMAT" + input.Substring("INPUT".Length) + " 1");
          Next("DidUpdateInputFormat");
        }
      }
    }

    public void Dispose()
    {
      App.Dispose();
      socat.Kill();
      socat.WaitForExit();
    }

    public class Recorder : DispatchProxy
    {
      private BlockingCollection<String> calls;

      public static T Create<T>(BlockingCollection<String> calls)
      {
        var proxy = DispatchProxy.Create<T, Recorder>();
        ((Recorder)(object)proxy).calls = calls;
        return proxy;
      }

      protected override object Invoke(MethodInfo method, object[] args)
      {
        calls.Add(method.Name + " " + args[0]);
        return null;
      }
    }
  }
}
