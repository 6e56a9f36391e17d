/*
 * Tracks one randomly generated challenge, advances its progress from gameplay notifications, and
 * stores it as a comma-separated string. ChallengeManager owns a private Challenge, subscribes to
 * its events, and passes them on as GoalReached and SaveRequest. Gameplay code calls the On…
 * methods, and each adds progress only when the challenge's type matches. The string from
 * GetChallengeInfo or SaveRequest is the same format the constructor reads back, so a saved
 * challenge can be restored later.
 */
using UnityEngine;
using ALNERO.Utilities;

namespace ALNERO.Core
{
	public class ChallengeManager
	{

		public event CommonDelegates.EventHandler GoalReached;
		public event CommonDelegates.StringArgEventDelegate SaveRequest;

		private class Challenge
		{

			#region Public Properties

			public ChallengeType Type;
			public bool Total;
			public int Goal;
			public int Reward;
			public bool Completed;
			private int _progress;
			public int Progress
			{
				get { return _progress; }
				set
				{
					// Once progress has reached Goal, later assignments are ignored, so
					// GoalReached fires at most once and progress stays at its final value. The
					// value is not clamped: a Score goal of 300 at progress 290 that receives +50
					// stores 340.
					if (_progress < Goal)
					{
						_progress = value;

						if (_progress >= Goal)
						{
							Completed = true;

							if (GoalReached != null)
							{
								GoalReached();
							}
							// Completion requests a save for both per-run and total challenges.
							if (SaveProgressRequest != null)
							{
								SaveProgressRequest();
							}
						}
						if (Total && SaveProgressRequest != null)
						{
							//save total challenges each time new progress come
							SaveProgressRequest();
						}
					}
				}
			}

			#endregion

			#region Public Events

			public event CommonDelegates.EventHandler GoalReached;
			public event CommonDelegates.EventHandler SaveProgressRequest;

			#endregion

			#region Public Enums

			public enum ChallengeType
			{ Coins, Kills, Score, Combos, SurviveTime, None }
			#endregion

			#region Constructors

			public Challenge(ChallengeType prevChallengeType = ChallengeType.None)
			{
				InitRandomChallenge(prevChallengeType);
			}
			public Challenge(string fromString)
			{
				try
				{
					string[] data = fromString.Split(',');

					Type = (ChallengeType)int.Parse(data[0]);
					Total = int.Parse(data[1]) == 1;
					Goal = int.Parse(data[2]);
					Reward = int.Parse(data[3]);
					// Progress is assigned after Goal because the setter compares against Goal. No
					// handlers are attached during construction, so no events fire here. Completed
					// is then overwritten from the stored flag.
					Progress = int.Parse(data[4]);
					Completed = (int.Parse(data[5]) == 1);
				}
				catch
				{
					// Any string that fails to parse falls back to a fresh random challenge.
					InitRandomChallenge();
				}
			}

			#endregion

			#region Private Methods

			private void InitRandomChallenge(ChallengeType prevChallengeType = ChallengeType.None)
			{
				do
				{
					// Integer Random.Range excludes its maximum, so only types 0 to 4 are drawn
					// and None never is. The loop rerolls until the type differs from the previous
					// one.
					Type = (ChallengeType)Random.Range(0, 5);
				} while (Type == prevChallengeType);

				switch (Type)
				{
					case ChallengeType.Coins:
						Goal = Random.Range(4, 7);
						break;
					case ChallengeType.Kills:
						Goal = Random.Range(7, 15);
						break;
					case ChallengeType.Score:
						Goal = Random.Range(200, 400);
						break;
					case ChallengeType.Combos:
						Goal = Random.Range(3, 6);
						break;
					case ChallengeType.SurviveTime:
						Goal = Random.Range(25, 75);
						break;
				}
				// About half of challenges become cumulative across runs, and their goal is raised
				// by 25% to 150%. For example, Kills 10 scaled by 0.8 becomes 18.
				Total = Random.Range(0, 2) == 1;

				if (Total)
				{
					Goal += (int)(Goal * Random.Range(0.25f, 1.5f));
				}
				// For example, Score 380 scaled by 0.5 gives 570, which rounds down to 550.
				if (Goal > 150)
				{
					Goal = Goal - Goal % 50; //rounds number down to a multiple of 50
				}
				else if (Goal > 50)
				{
					// Goals from 51 to 150 round down to a multiple of 10, so 67 becomes 60. Goals
					// of 50 or less are kept exact.
					Goal = Goal - (Goal % 10);
				}

				Reward = 10;
				Progress = 0;
				Completed = false;
			}

			#endregion

			#region Public Methods

			public string GetDescription()
			{
				string description = string.Empty;

				switch (Type)
				{
					case ChallengeType.Coins:
						description += "Puck up " + Goal + " coins";
						break;
					case ChallengeType.Kills:
						description += "Disqualify " + Goal + " competitors";
						break;
					case ChallengeType.Score:
						description += "Reach " + Goal + " score";
						break;
					case ChallengeType.Combos:
						description += "Activate combo " + Goal + " times";
						break;
					case ChallengeType.SurviveTime:
						description += "Stay active for " + Goal + " seconds";
						break;
				}
				description += Total ? " in total" : " in one run";

				return description;
			}


			/// <summary>
			/// The field order must match the indices read by the string constructor.
			/// </summary>
			public override string ToString()
			{
				string info = string.Empty;

				info += ((int)Type).ToString() + ",";         //type
				info += (Total ? 1 : 0).ToString() + ",";	//total
				info += Goal.ToString() + ",";                 //goal
				info += Reward.ToString() + ",";               //reward
				info += Progress.ToString() + ",";			  //progress
				info += (Completed ? 1 : 0).ToString();  //completed

				return info;
			}

			#endregion

		}


		private Challenge _challenge;
		private bool _rewardReceived;



		#region Constructors
		/// <summary>
		/// A null or empty string starts a new random challenge. Otherwise the saved challenge is
		/// restored and its events are wired.
		/// </summary>
		public ChallengeManager(string challengeInfo)
		{
			if (!string.IsNullOrEmpty(challengeInfo))
			{
				_challenge = new Challenge(challengeInfo);
				InitChallengeCallbacks();
			}
			else
			{
				CreateNewChallenge();
			}
		}
		#endregion

		#region Public Methods
		public void CreateNewChallenge()
		{
			if (_challenge != null)
			{
				// Passing the old type makes the replacement a different kind of challenge. The
				// new instance needs its own event subscriptions, which InitChallengeCallbacks
				// adds.
				_challenge = new Challenge(_challenge.Type);
			}
			else
			{
				_challenge = new Challenge();
			}
			InitChallengeCallbacks();

		}


		private void InitChallengeCallbacks()
		{
			_challenge.GoalReached += Challenge_GoalReached;
			_challenge.SaveProgressRequest += Save;
		}

		public void OnCoinPickedUp()
		{
			if (_challenge.Type == Challenge.ChallengeType.Coins)
			{
				_challenge.Progress += 1;
			}
		}
		public void OnEnemyKilled()
		{
			if (_challenge.Type == Challenge.ChallengeType.Kills)
			{
				_challenge.Progress += 1;
			}
		}
		public void OnScoreAdded(int delta)
		{
			if (_challenge.Type == Challenge.ChallengeType.Score)
			{
				_challenge.Progress += delta;
			}
		}
		public void OnComboActivated()
		{
			if (_challenge.Type == Challenge.ChallengeType.Combos)
			{
				_challenge.Progress += 1;
			}
		}
		public void OnSecondSurvived()
		{
			if (_challenge.Type == Challenge.ChallengeType.SurviveTime)
			{
				_challenge.Progress += 1;
			}
		}
		public void OnGameOver()
		{
			// Per-run challenges that are not finished lose their progress at the end of each run.
			// Cumulative and completed challenges keep theirs.
			if (!_challenge.Total && _challenge.Progress < _challenge.Goal)
			{
				_challenge.Progress = 0;
			}
		}


		public string GetChallengeDescription()
		{
			return _challenge.GetDescription();
		}
		public string GetChallengeInfo()
		{
			return _challenge.ToString();
		}

		public float GetChallengeCompleteRatio()
		{
			// This is Progress divided by Goal, so 3 of 6 gives 0.5. It can exceed 1 when progress
			// overshoots the goal.
			return (1.0f / _challenge.Goal) * _challenge.Progress;
		}

		public bool ChallengeComplete()
		{
			return (_challenge.Progress >= _challenge.Goal);
		}

		public int GetReward()
		{
			return _challenge.Reward;
		}

		/// <summary>
		/// Called directly or through the challenge's SaveProgressRequest. The payload is the same
		/// string that GetChallengeInfo returns.
		/// </summary>
		public void Save()
		{
			if (SaveRequest != null)
			{
				SaveRequest(_challenge.ToString());
			}
		}
		#endregion

		#region Challenge Callbacks
		private void Challenge_GoalReached()
		{
			if (GoalReached != null)
			{
				GoalReached();
			}
		}
		#endregion

	}
}
