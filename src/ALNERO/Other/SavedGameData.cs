using System.Collections.Generic;
using ALNERO.Core;
using ALNERO.Core.Upgrades;

namespace ALNERO.Other
{
    /// <summary>
    /// Saved progress as read at startup and handed to the game and the UI.
    /// </summary>
    public class SavedGameData
    {
        public InputManager.InputType InputType;
        public int Balance;
        public int[] Skins;
        public int CurrentSkin;
        public Dictionary<int, int> WatchedVideosForSkins;
        public bool SoundOn;
        public bool MusicOn;
        public int HighScore;
        public Upgrade[] Upgrades;
    }
}
