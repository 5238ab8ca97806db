/*
 * Picks the CombatManager subclass for the current match type, adds it to this object and
 * initialises it with the fighter controller. Tutorial matches pick a manager by the user's saved
 * tutorial stage and hand it the serialized tutorial particle effects.
 */
using UnityEngine;

public class CombatTypeHandler : MonoBehaviour {
	[SerializeField] private ParticleEffect m_TutorialLock;
	[SerializeField] private ParticleEffect m_TutorialPlayerHealth;
	[SerializeField] private ParticleEffect m_TutorialOpponentHealth;
	[SerializeField] private ParticleEffect m_TutorialPlayerStamina;
	[SerializeField] private ParticleEffect m_TutorialOpponentStamina;

	public void Initialise(CombatFighterManager controller) {
		Singleton<CombatInfo>.Instance.Director.ScreenInitialise();
		var type = Singleton<CombatInfo>.Instance.Match.Type;
		// AddComponent runs the new manager's Awake at once, so its HUD lookup is done before
		// Initialise.
		var comb = AddCombatManager(type);
		comb.Initialise(controller);
	}

	private CombatManager AddCombatManager(MatchType type) {
		switch(type) {
			case MatchType.PvE:
				return gameObject.AddComponent<PvECombatManager>();
			case MatchType.PvP:
				return gameObject.AddComponent<PvPCombatManager>();
			case MatchType.EvE:
				return gameObject.AddComponent<EvECombatManager>();
			case MatchType.Sparring:
				return gameObject.AddComponent<SparringCombatManager>();
			case MatchType.Spectate:
				return gameObject.AddComponent<SpectateCombatManager>();
			case MatchType.Tutorial:
				var tutorial = GetTutorialCombatManager();
				tutorial.SetFx(
					m_TutorialLock,
					m_TutorialPlayerHealth,
					m_TutorialOpponentHealth,
					m_TutorialPlayerStamina,
					m_TutorialOpponentStamina
				);
				return tutorial;
			default:
				return null;
		}
	}

	private TutorialCombatManager GetTutorialCombatManager() {
		// A stage other than the three fights adds no component and returns null.
		var stage = GameState.User.Tutorial.GetPersistence();
		TutorialCombatManager tut = null;

		switch(stage) {
			case TutorialStage.FightOne:
				tut = gameObject.AddComponent<TutorialCombatOneManager>();
				break;
			case TutorialStage.FightTwo:
				tut = gameObject.AddComponent<TutorialCombatTwoManager>();
				break;
			case TutorialStage.FightThree:
				tut = gameObject.AddComponent<TutorialCombatThreeManager>();
				break;
		}

		return tut;
	}
}
