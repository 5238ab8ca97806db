using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// One tracker per update pass: Stamp stays null outside combat, so stamp-based checks are
	/// skipped.
	/// </summary>
	public class QuestTracker
	{
		#region Properties
		
		public GameLocation Location { get; private set; }

		public FighterStamp Stamp { get; private set; }

		/// <summary>
		/// The current fighter's look, for quests on worn items.
		/// </summary>
		public CustomiseState Customise { get; private set; }

		/// <summary>
		/// The training session being finished, or null outside training.
		/// </summary>
		public TrainingSession Session { get; private set; }

		#endregion
		
		#region Constructors
		
		public QuestTracker()
		{
			Location = GameLocation.None;
			this.Stamp = null;
			Customise = GameState.Fighter.Customisation;
			Session = Singleton<TrainingInfo>.Instance.Session;
		}
		
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Expects a finished match with a stamp; it updates every active quest, including
		/// incremental ones.
		/// </summary>
		public static void UpdateCombat()
		{
			QuestTracker tracker = new QuestTracker();
			tracker.Stamp = Singleton<CombatInfo>.Instance.Match.Stamp.PlayerStamp;
			tracker.Location = Singleton<CombatInfo>.Instance.Match.Location;
			Singleton<Data>.Instance.Quests.UpdateCurrent(tracker, false);
		}

		public static void UpdateGameState()
		{
			Singleton<Data>.Instance.Quests.UpdateCurrent(new QuestTracker(), true);
		}

		public static void UpdateVip()
		{
			Quest vip = GameState.User.Quests.GetActiveVipQuest();
			if(vip != null)
			{
				// Finishing one VIP quest can make another active, so this recurses until the
				// active VIP quest stops changing.
				vip.UpdateRequirement(new QuestTracker());

				// Update next vip in case the current has already been completed
				Quest next = GameState.User.Quests.GetActiveVipQuest();
				if(next != vip && next != null)
					UpdateVip();
			}
		}

		#endregion
	}
}
