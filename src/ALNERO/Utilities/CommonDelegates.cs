/*
 * Holds a delayed-callback helper and a set of shared delegate signatures, used as event types
 * across the program, such as the shop window's skin and currency events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TheNextFlow.UnityPlugins;
using UnityEngine;

namespace ALNERO.Utilities
{
    public class CommonUtils
    {
        /// <summary>
        /// Runs onComplete after time seconds as a coroutine on host. Unity stops coroutines when
        /// the host is disabled or destroyed, and the callback then never runs.
        /// </summary>
        public static void InvokeInTime(Action onComplete, MonoBehaviour host, float time)
        {
            host.StartCoroutine(TimerWithOnComplete(onComplete, time));
        }

        private static IEnumerator TimerWithOnComplete(Action onComplete, float time)
        {
            // WaitForSeconds counts scaled time, so a time scale of 0 holds the callback back.
            yield return new WaitForSeconds(time);
            onComplete();
        }
    }

    public class CommonDelegates
    {
        public delegate void EventHandler();

        public delegate void BoolArgEventHandler(bool value);
        public delegate void IntBoolArgEventHandler(int intValue, bool boolValue);
        public delegate void IntArgEventHandler(int value);
        public delegate void TwoIntArgsEventHandler(int firstValue, int secondValue);
        public delegate void TwoTexture2DArgEventDelegate(Texture2D result, Texture2D secondResult);
        public delegate void StringArgEventDelegate(string value);
    }
}
