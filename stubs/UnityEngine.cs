// Stand-in for the game engine's log: the engine is not rebuilt, so its error log is standard error.
using System;

namespace UnityEngine
{
  public static class Debug
  {
    public static void LogError(object message)
    {
      Console.Error.WriteLine(message);
    }
  }
}
