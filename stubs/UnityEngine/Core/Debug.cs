// Part of the stand-in for Unity (not Unity's code): Unity's log (standard error here) and Application.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static bool isPlaying => true;

        // Raised by Quit; a player would then close, the stand-in's process goes on.
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}
