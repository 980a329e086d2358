// Stand-in for UnityEngine.Debug (the engine's console): Log writes to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);

        /// <summary>Draws nothing: the stand-in has no scene view.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
