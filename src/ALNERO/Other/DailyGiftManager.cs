/*
 * Hands out one gift per 24 hours. When the stored tick time has passed, CheckGift moves it 24
 * hours ahead, reports the gift table to listeners and schedules an Android notification for when
 * the next gift opens.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

namespace ALNERO.Other
{
    public class DailyGiftManager
    {
        private long _nextGiftDate;
        private int[] _gifts;
        private int _current;
        
        public delegate void OnGiftReceived(int[] rewards, int current, TimeSpan timeBeforeNextReward);

        public event OnGiftReceived GiftReceived; 

        public DailyGiftManager(long nextGiftDate, int current)
        {   
            _nextGiftDate = nextGiftDate;
            _gifts = new[] { 25, 50, 100, 150, 200};
            _current = current;
        }

        /// <summary>
        /// Zero ticks means no time has been stored yet, so a gift is available at once.
        /// </summary>
        private bool _giftAvailable { get { return _nextGiftDate == 0 || DateTime.Now.Ticks >= _nextGiftDate; } }

        public bool CheckGift()
        {
            var isAvailable = false;
            
            if (_giftAvailable)
            {   
                _nextGiftDate = DateTime.Now.AddHours(24).Ticks;
                // Raised without a null check, so a listener must be attached before CheckGift is
                // called; _current is passed on unchanged.
                GiftReceived(_gifts, _current, GetTimeBeforeNextReward());
                isAvailable = true;
                
                NotificationManager.Send(GetTimeBeforeNextReward(), "Free gift available!", "Collect your reward", UnityEngine.Color.cyan, NotificationIcon.Bell);
            }

            return isAvailable;
        }

        private TimeSpan GetTimeBeforeNextReward()
        {
            var ts = new DateTime(_nextGiftDate) - DateTime.Now;

            // Never negative: a time already passed gives zero.
            if (ts.TotalSeconds > 0)
            {
                return ts;
            }
            
            return TimeSpan.Zero;
        }
    }
}
