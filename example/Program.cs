// Does the game engine's part and no more: creates the plug-in with a dispatcher that queues
// actions for this main thread, prints each engine callback, and runs each typed line,
// "Method arg ...", on the wrapper interface that has that method.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using LEGODeviceUnitySDK;

var mainThread = new BlockingCollection<Action>();
var quareNex = new QuareNex.Wrapper.QuareNex(args[0], mainThread.Add);
quareNex.DeviceManagerWrapper.UnityDeviceManagerDelegate = Printer.Create<ILEGODeviceManagerNativeDelegate>();
quareNex.DeviceWrapper.UnityDeviceDelegate = Printer.Create<ILEGODeviceNativeDelegate>();
quareNex.ServiceWrapper.UnityServiceDelegate = Printer.Create<ILEGOServiceNativeDelegate>();
var wrappers = new (Type Type, object Target)[]
{
  (typeof(IDeviceManagerWrapper), quareNex.DeviceManagerWrapper),
  (typeof(IDeviceWrapper), quareNex.DeviceWrapper),
  (typeof(IServiceWrapper), quareNex.ServiceWrapper),
  (typeof(ILoggerWrapper), quareNex.LoggerWrapper)
};

new Thread(() =>
{
  for (string line; (line = Console.ReadLine()) != null;)
  {
    var typed = line;
    mainThread.Add(() => Run(typed));
  }
  mainThread.CompleteAdding();
}) { IsBackground = true }.Start();

foreach (var action in mainThread.GetConsumingEnumerable())
{
  action();
}
quareNex.Dispose();

// The last argument takes the rest of the line.
void Run(string line)
{
  var name = line.Split(' ')[0];
  var wrapper = wrappers.FirstOrDefault(w => w.Type.GetMethod(name) != null);
  if (wrapper.Type == null)
  {
    Console.WriteLine("No such method: " + name);
    return;
  }
  var method = wrapper.Type.GetMethod(name);
  var parameters = method.GetParameters();
  var words = line.Split(' ', parameters.Length + 1);
  try
  {
    var result = method.Invoke(wrapper.Target, parameters.Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray());
    if (result is string text)
    {
      Console.WriteLine(text);
    }
  }
  catch (Exception ex)
  {
    Console.WriteLine((ex.InnerException ?? ex).Message);
  }
}

public class Printer : DispatchProxy
{
  public static T Create<T>()
  {
    return DispatchProxy.Create<T, Printer>();
  }

  protected override object Invoke(MethodInfo method, object[] args)
  {
    Console.WriteLine($"{method.Name} {args[0]}");
    return null;
  }
}
