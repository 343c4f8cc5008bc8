// Stands in for TORLERO.Common.Threading.Dispatcher: runs work on the main thread (the frame loop).
using System;
using UnityEngine;

namespace TORLERO.Common.Threading
{
    public static class Dispatcher
    {
        public static void Run(Action action) => PlayerLoop.Post(action);
    }
}
