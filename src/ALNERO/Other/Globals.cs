/*
 * Shared game-wide constants.
 */
using UnityEngine;

namespace ALNERO.Other
{
    public class Globals
    {
        public const float SecondChanceWaitTime = 2f;
        public const int MaxDaysDailyGift = 5;
    }
}
