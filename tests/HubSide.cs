using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using LEGODeviceUnitySDK;
using Newtonsoft.Json.Linq;
using QuareNex.Logging;
using Xunit;

// The plug-in's logger and engine dispatcher are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuareNex.Tests
{
  /// <summary>
  /// The plug-in as the engine creates it, on one end of a socat pty pair, with the test playing
  /// the hub on the other end; records the engine callbacks and the engine log.
  /// </summary>
  public sealed class HubSide : IDisposable
  {
    private readonly String path = Path.Combine(Path.GetTempPath(), "quarenex-test-" + Guid.NewGuid().ToString("N"));
    private readonly Process socat;
    private readonly StreamWriter writer;
    private readonly BlockingCollection<String> sent = new BlockingCollection<String>();
    private readonly BlockingCollection<String> callbacks = new BlockingCollection<String>();
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter standardError = Console.Error;

    public HubSide()
    {
      socat = Process.Start("socat", $"pty,raw,echo=0,link={path}-app pty,raw,echo=0,link={path}-hub");
      for (int i = 0; i < 100 && !File.Exists(path + "-hub"); i++)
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
            sent.Add(line);
          }
        }
        catch (IOException)
        {
          // socat is gone: the test is over.
        }
      }) { IsBackground = true }.Start();
      writer = new StreamWriter(new FileStream(path + "-hub", FileMode.Open, FileAccess.Write)) { AutoFlush = true, NewLine = "\n" };
      Console.SetError(log);

      App = new global::QuareNex.Wrapper.QuareNex(path + "-app", action => action());
      App.DeviceManagerWrapper.UnityDeviceManagerDelegate = Recorder.Create<ILEGODeviceManagerNativeDelegate>(callbacks);
      App.DeviceWrapper.UnityDeviceDelegate = Recorder.Create<ILEGODeviceNativeDelegate>(callbacks);
      App.ServiceWrapper.UnityServiceDelegate = Recorder.Create<ILEGOServiceNativeDelegate>(callbacks);
    }

    public global::QuareNex.Wrapper.QuareNex App { get; private set; }

    public String Log
    {
      get { return log.ToString(); }
    }

    public void Send(String line)
    {
      writer.WriteLine(line);
    }

    /// <summary>
    /// Asserts that the next line the plug-in sent is this one.
    /// </summary>
    public void Expect(String line)
    {
      String next;
      Assert.True(sent.TryTake(out next, 5000), "nothing sent, expected " + line);
      Assert.Equal(line, next);
    }

    /// <summary>
    /// Asserts that the next engine callback is this one, and returns its JSON.
    /// </summary>
    public JObject Next(String callback)
    {
      String call;
      Assert.True(callbacks.TryTake(out call, 5000), "no callback, expected " + callback);
      Assert.Equal(callback, call.Split(' ')[0]);
      return JObject.Parse(call.Substring(callback.Length + 1));
    }

    /// <summary>
    /// Expects the INPUT line and answers it with its FORMAT, revision 1.
    /// </summary>
    public JObject Confirm(String input)
    {
      Expect(input);
      Send("FORMAT" + input.Substring("INPUT".Length) + " 1");
      return Next("DidUpdateInputFormat");
    }

    /// <summary>
    /// Scans until hub1 appears.
    /// </summary>
    public void Appear()
    {
      App.DeviceManagerWrapper.Scan();
      Expect("SCAN");
      Send("DEVICE hub1 1 3 0 Hub One");
      Next("DeviceDidAppear");
    }

    /// <summary>
    /// Connects hub1 with the IO that each ATTACHED line names; inputs are its default INPUT lines,
    /// confirmed in turn.
    /// </summary>
    public void Connect(String[] attached, params String[] inputs)
    {
      Appear();
      App.DeviceManagerWrapper.ConnectToDevice("hub1");
      Expect("CONNECT hub1");
      Send("CONNECTED hub1 1.0 2.0 3.0 Maker");
      Next("DeviceDidChangeState");
      Next("DeviceDidChangeState");
      foreach (var line in attached)
      {
        Send(line);
        Next("DidAddService");
      }
      foreach (var input in inputs)
      {
        Confirm(input);
      }
    }

    public void Dispose()
    {
      SdkLogger.DefaultLogger.LogLevel = LoggerLevel.Info;
      Console.SetError(standardError);
      App.Dispose();
      socat.Kill();
      socat.WaitForExit();
      File.Delete(path + "-app");
      File.Delete(path + "-hub");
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
