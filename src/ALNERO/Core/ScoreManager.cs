using ALNERO.Utilities;

namespace ALNERO.Core
{
	/// <summary>
	/// Keeps the round's score. In Combo mode each combo-affected score counts times the
	/// multiplier, which then rises by one; a mode change puts the multiplier back to 1.
	/// </summary>
	public class ScoreManager
	{
		#region Properties
		public enum ScoringModeState
		{
			Regular,
			Combo
		}

		public delegate void OnScoringModeChanged(ScoringModeState newState);

		public event CommonDelegates.IntBoolArgEventHandler ScoreChanged;
		public event CommonDelegates.IntArgEventHandler ScoreChangedDelta;
		public event OnScoringModeChanged ScoringModeChanged;
		public event CommonDelegates.IntArgEventHandler ComboMultiplierChanged;

		public int Score
		{
			get
			{
				return _score;
			}
		}

		/// <summary>
		/// Setting the mode it already has does nothing, so the event fires on real changes only.
		/// </summary>
		public ScoringModeState ScoringMode
		{
			get
			{
				return _scoringMode;
			}
			set
			{
				if (value == _scoringMode)
					return;

				_scoringMode = value;
				_comboMultiplier = 1;

				if (ScoringModeChanged != null)
					ScoringModeChanged(_scoringMode);
			}
		}
		#endregion

		#region Privates
		private int _score;
		private int _comboMultiplier = 1;
		private ScoringModeState _scoringMode = ScoringModeState.Regular;
		#endregion

		#region Functions
		public void AddScore(int value, bool animate, bool comboAffected)
		{
			int added = value;

			if (comboAffected && _scoringMode == ScoringModeState.Combo)
			{
				added = value * _comboMultiplier;
				_comboMultiplier++;

				if (ComboMultiplierChanged != null)
					ComboMultiplierChanged(_comboMultiplier);
			}

			_score += added;

			if (ScoreChangedDelta != null)
				ScoreChangedDelta(added);

			if (ScoreChanged != null)
				ScoreChanged(_score, animate);
		}
		#endregion
	}
}
