/*
 * Builds the layer that links a device manager on a named port to the Unity engine, and tears it
 * down again. The constructor first stores the engine's dispatcher in the static UnityInvoker. It
 * then creates a logger wrapper and three linked wrappers. The device and service wrappers both
 * receive the manager wrapper for their lookups. The manager and device wrappers are each given
 * the next wrapper down, so they can attach it as a delegate. Every event the wrappers forward
 * goes through UnityInvoker.InvokeUnityMethod, which hands the call to that dispatcher.
 */
using System;
using System.Linq;
using QuareNex.Device;
using QuareNex.IO;
using QuareNex.Logging;
using QuareNex.Service;
using QuareNex.Service.Data;
using QuareNex.Utils;
using LEGODeviceUnitySDK;
using QuareNex.Wrapper.Helpers;
using QuareNex.Wrapper.Interfaces;

namespace QuareNex.Wrapper
{
  public class QuareNex : IQuareNex, IDisposable
  {
    #region Member variables

    public IDeviceManagerWrapper DeviceManagerWrapper { get; private set; }

    public IDeviceWrapper DeviceWrapper { get; private set; }

    public IServiceWrapper ServiceWrapper { get; private set; }

    public ILoggerWrapper LoggerWrapper { get; private set; }

    public SDKStatus Status
    {
      get { return SDKStatus.Initialized; }
    }
    #endregion

    #region Constructors

    public QuareNex(string portName, Action<Action> unityDispatcher)
    {
      // Set before any wrapper exists, because the manager wrapper subscribes to the manager while
      // it is built, and a forwarded event with no dispatcher throws InvalidOperationException.
      Wrapper.UnityInvoker.UnityDispatcher = unityDispatcher;

      LoggerWrapper = new Wrapper.LoggerWrapper();
      // Passing -debugBLE on the process command line raises logging to Verbose.
      if (Environment.GetCommandLineArgs().Contains("-debugBLE"))
      {
        LoggerWrapper.SetLogLevel((int)LoggerLevel.Verbose);
      }

      DeviceManagerWrapper = new Wrapper.DeviceManagerWrapper(portName);
      DeviceWrapper = new Wrapper.DeviceWrapper((Wrapper.DeviceManagerWrapper) DeviceManagerWrapper);
      ServiceWrapper = new Wrapper.ServiceWrapper((Wrapper.DeviceManagerWrapper) DeviceManagerWrapper);
      ((Wrapper.DeviceManagerWrapper) DeviceManagerWrapper).DeviceWrapper = (Wrapper.DeviceWrapper) DeviceWrapper;
      ((Wrapper.DeviceWrapper) DeviceWrapper).ServiceWrapper = (Wrapper.ServiceWrapper) ServiceWrapper;
    }
    #endregion

    #region IDisposable implementation

    public void Dispose()
    {
      // Only the manager wrapper is disposed; the others are just released, and a second Dispose
      // finds DeviceManagerWrapper null and does nothing.
      LoggerWrapper = null;
      DeviceWrapper = null;
      ServiceWrapper = null;

      if (DeviceManagerWrapper != null)
      {
        ((IDisposable) DeviceManagerWrapper).Dispose();
        DeviceManagerWrapper = null; 
      }
    }
    #endregion
  }
}

namespace QuareNex.Wrapper.Wrapper
{
  /// <summary>
  /// The dispatcher is static, so the last QuareNex constructed sets it for every wrapper.
  /// </summary>
  internal static class UnityInvoker
  {
    #region Properties

    /// <summary>
    /// Dispatcher that receives an action and executes it in the unity main thread.
    /// </summary>
    internal static Action<Action> UnityDispatcher;
    #endregion

    #region Methods

    public static void InvokeUnityMethod(Action<string> method, string data)
    {
      if (method == null)
      {
        return;
      }

      if (UnityDispatcher == null)
      {
        throw new InvalidOperationException("Unity dispatcher has not been assigned");
      }

      // The closure captures method and data, and the dispatcher alone decides when the call runs.
      UnityDispatcher(() => 
      {
         method(data);
      });
    }

    /// <summary>
    /// The engine method that method picks from target, or null while target is not set.
    /// </summary>
    public static Action<string> MethodOf<T>(T target, Func<T, Action<string>> method) where T : class
    {
      return target == null ? null : method(target);
    }
    #endregion
  }
}
