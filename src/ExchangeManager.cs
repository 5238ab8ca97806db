using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeManager : MonoBehaviour
{
	private const float StackUpTime = 0.4f;
	private const float StackUpDelay = 0.1f;
	private const float StackUpPause = 0.5f;
	private const float QueueTime = 0.35f;
	private const float CollisionTime = 0.4f;
	private const float ReadyTime = 1f;

	[SerializeField] private GameObject m_KOMinigame;
	[SerializeField] private GameObject m_TutorialKOMinigame;

	private CombatFighterManager m_Characters;
	private CageCam m_CageCam;
	private CombatHud m_Hud;

	private bool m_TransitionDone;

	private bool m_HasMinigame;

	private bool m_KOed;

	private bool m_MoveFinished;

	private List<GameObject> m_AllSkills;

	private int m_CurrentTurn;

	public event Action<bool, CruncherResult, Action> KOAttempt = delegate { };

	public event Action<bool, bool, int> Balloon = delegate { };

	public event Action<CruncherResult> Impact = delegate { };

	public bool Complete { get; private set; }

	private void Awake()
	{
		Complete = false;
		m_HasMinigame = false;
		m_KOed = false;

		m_Characters = Singleton<CombatInfo>.Instance.Director.Controller;
		m_CageCam = MonoSingleton<CameraMan>.Instance.CageCam;
		m_Hud = GetComponent<CombatHud>();

		if (!Singleton<CombatInfo>.Instance.AllowCamera)
		{
			m_CageCam.enabled = false;
		}

		m_CurrentTurn = 0;
	}

	public System.Collections.IEnumerator StartExchange(List<GameObject> left, List<GameObject> right, List<CruncherResult> results, CagePosition bottomPos, CagePosition topPos)
	{
		m_Hud.Fx.ClearCombos();
		Complete = false;
		m_KOed = false;

		if (results.Count == 0)
		{
			// No action skills used, wait around a little bit
			yield return new WaitForSeconds(ReadyTime);
		}
		else
		{
			var leftAttacking = results[0].LeftOffence;
			// Every result in one exchange is taken to share the first result's attacking side.
			var offence = leftAttacking ? OrderOffence(left, right, results) : OrderOffence(right, left, results);
			var defence = leftAttacking ? OrderDefence(right, offence) : OrderDefence(left, offence);
			var used = DisableUnusedDefence(defence, results);
			
			var turns = GatherTurns(offence);
			yield return StartCoroutine(AnimateMoves(turns, GetOffence(offence), defence, leftAttacking, bottomPos, topPos));
			
			used.ForEach(obj => obj.GetComponent<CombatSkillItem>().Vanish(false));
			
			PrefabSingleton<EffectManager>.Instance.StopSubmission();
		}

		// Don't bother with the camera if someone already won (via KO)
		if (!m_KOed && Singleton<CombatInfo>.Instance.Match.Player.Health > 0 &&
		    Singleton<CombatInfo>.Instance.Match.Opponent.Health > 0)
		{
			if (m_CageCam != null && Singleton<CombatInfo>.Instance.AllowCamera)
			{
				// Return camera to bottom
				if (results.Count > 0)
				{
					// The camera and fighters are reset to the positions from the last result,
					// since that is where the exchange ended.
					m_CageCam.SetOuterCircle(results[results.Count - 1].PlayerEffects.Position, true);
				}
				else
				{
					m_CageCam.SetOuterCircle(bottomPos, true);
				}
			}

			// Return cage back to idle
			if (m_Characters != null && results.Count > 0)
			{
				m_Characters.Opponent.ResetFighter(results[results.Count - 1].OpponentEffects.Position);
				m_Characters.Player.ResetFighter(results[results.Count - 1].PlayerEffects.Position);
			}
		}

		// Cards go back offscreen even after a KO, so the next exchange starts with empty lanes.
		ResetToOffscreen(right);
		ResetToOffscreen(left);

		Complete = true;
	}

	private static List<OffenceHolder> OrderOffence(List<GameObject> offense, List<GameObject> defense, List<CruncherResult> results)
	{
		var list = new List<OffenceHolder>();

		var offenceValues = new List<GameObject>();

		// Sort the offense cards so there are no oddities 
		for (var i = 0; i < results.Count; ++i)
		{
			for (var j = 0; j < offense.Count; ++j)
			{
				var item = offense[j].GetComponent<CombatSkillItem>();

				if (item != null && results[i].Offense().Move.Id == item.Skill.Move.Id &&
				    !(offenceValues.Contains(offense[j])))
				{
					offenceValues.Add(offense[j]);
				}
			}
		}

		for (var i = 0; i < offenceValues.Count; ++i)
		{
			var currentOffense = offenceValues[i].GetComponent<CombatSkillItem>().Skill;

			// The ordered list of offense results for this particular offense
			var filteredResults = results.FindAll(r =>
			{
				var offence = r.Offense();

				if (offence != null)
				{
					return offence.Move.Id == currentOffense.Move.Id;
				}

				return false;
			});

			var holder = new OffenceHolder(offenceValues[i]);

			for (var j = 0; j < filteredResults.Count; ++j)
			{
				var defence = filteredResults[j].Defense();

				if (defence != null)
				{
					for (var k = 0; k < defense.Count; ++k)
					{
						var item = defense[k].GetComponent<CombatSkillItem>();

						if (item != null && item.Skill.Move.Id == defence.Move.Id)
						{
							holder.AddTarget(defense[k], filteredResults[j]);
							break;
						}
					}
				}
				else
				{
					// Just add an empty defense entry
					holder.AddTarget(defense[defense.Count - 1], filteredResults[j]);
				}
			}

			list.Add(holder);
		}

		return list;
	}

	private static List<GameObject> OrderDefence(List<GameObject> defense, List<OffenceHolder> offense)
	{
		var list = new List<GameObject>();

		for (var i = 0; i < offense.Count; ++i)
		{
			for (var j = 0; j < offense[i].Targets.Count; ++j)
			{
				var result = offense[i].Targets[j].GetComponent<CombatSkillItem>();

				if (result != null)
				{
					for (var k = 0; k < defense.Count; ++k)
					{
						var item = defense[k].GetComponent<CombatSkillItem>();

						if (item != null && result.Skill.Move.Id == item.Skill.Move.Id && !list.Contains(defense[k]))
						{
							list.Add(defense[k]);
							break;
						}
					}
				}
			}
		}

		for (var i = 0; i < defense.Count; ++i)
		{
			if (!list.Contains(defense[i]))
			{
				list.Add(defense[i]);
			}
		}

		return list;
	}

	private static List<GameObject> DisableUnusedDefence(List<GameObject> defence, List<CruncherResult> results)
	{
		var used = new List<Skill>();

		for (var i = 0; i < results.Count; ++i)
		{
			var defense = results[i].Defense();

			if (defense != null && !used.Contains(defense))
			{
				used.Add(defense);
			}
		}

		var list = new List<GameObject>();

		for (var i = 0; i < defence.Count; ++i)
		{
			var item = defence[i].GetComponent<CombatSkillItem>();

			if (item != null)
			{
				var skill = item.Skill;

				// If there is a defence skill used in the results with the same ID, remove it from the list
				var match = used.FindById(skill.Id);

				// Each matched skill is removed from used, so two cards with the same id each need
				// their own result to stay in play.
				if (match != null)
				{
					used.Remove(match);
					list.Add(defence[i]);
					item.ToggleInteractable(false);
				}
				else
				{
					item.Toggle(false, false);
				}
			}
		}

		return list;
	}

	private static List<Tuple<OffenceHolder, GameObject>> GatherTurns(List<OffenceHolder> offence)
	{
		var turns = new List<Tuple<OffenceHolder, GameObject>>();

		for (var i = 0; i < offence.Count; ++i)
		{
			for (var j = 0; j < offence[i].Targets.Count; ++j)
			{
				turns.Add(new Tuple<OffenceHolder, GameObject>(offence[i], offence[i].Targets[j]));
			}
		}

		return turns;
	}

	private static List<GameObject> GetOffence(List<OffenceHolder> holders)
	{
		var offence = new List<GameObject>();

		holders.ForEach(obj => offence.Add(obj.Offense));

		return offence;
	}

	private void AddToAll(List<GameObject> cards)
	{
		for (var i = 0; i < cards.Count; ++i)
		{
			m_AllSkills.Add(cards[i]);
		}
	}

	private System.Collections.IEnumerator AnimateMoves(List<Tuple<OffenceHolder, GameObject>> turns, 
		List<GameObject> offence, List<GameObject> defence, bool leftAttacking, CagePosition leftPos, CagePosition rightPos)
	{
		m_AllSkills = new List<GameObject>();

		var offenceIndex = 0;
		var defenceIndex = 0;

		AddToAll(offence);
		AddToAll(defence);

		StartCoroutine(StackUpCards(offence, leftAttacking, offenceIndex++));
		StartCoroutine(StackUpCards(defence, !leftAttacking, defenceIndex++));

		var count = Mathf.Max(offence.Count, defence.Count);
		// Wait until the longer of the two staggered stacks has finished, e.g. 4 cards give 4 *
		// 0.1 + 0.5 = 0.9 seconds.
		var stackWait = count * StackUpDelay + StackUpPause;

		yield return new WaitForSeconds(stackWait);

		var indexes = new Dictionary<string, int>();

		// Multiple defence skills can be used against a single offense
		// Keep a counter for each one so the winner postition can be worked out in the correct order
		for (var i = 0; i < turns.Count; ++i)
		{
			m_CurrentTurn = i;

			m_MoveFinished = false;

			var holder = turns[i].A;
			var target = turns[i].B;

			// Indexes are kept per offence move id, so when one offence faces several defences
			// each result is taken in turn: 0, 1, 2.
			var id = holder.CurrentResult.Offense().Move.Id;

			if (!indexes.ContainsKey(id))
			{
				indexes.Add(id, 0);
			}

			holder.SetIndex(indexes[id]);
			++indexes[id];

			// Don't do a transition if this is the first move
			if (leftPos == CagePosition.Standing && rightPos == CagePosition.Standing)
			{
				// When both fighters start standing no cage transition happens, so the flag is set
				// up front to let the wait after the collision fall straight through.
				m_TransitionDone = true;
			}

			// Animate the skill entering the collision area
			var newPos = GetNewPosition(holder, leftAttacking, leftPos, rightPos);

			AnimateScene(holder, leftAttacking, leftPos, rightPos, target, newPos.A);

			leftPos = newPos.A;
			rightPos = newPos.B;
			
			// Ready time
			yield return new WaitForSeconds(ReadyTime + CollisionTime);

			// Wait for the collision animation to actually finish
			while (!m_TransitionDone)
			{
				yield return null;
			}

			// Wait for the minigame to get over in case OnOpponentKODone gets sent early
			while (m_HasMinigame)
			{
				yield return null;
			}

			if (!m_KOed)
			{
				// Only advance the offence queue when the next turn uses a different offence card,
				// because one offence card can be matched against several defence cards in a row.
				if (i + 1 < turns.Count && turns[i + 1].A != holder)
				{
					// Move the next skill on
					StartCoroutine(StackUpCards(offence, leftAttacking, offenceIndex++));
				}

				// Push the target to the back if it has to be used again
				// It could be used multiple times, so we need to find the latest repeat
				var next = IndexOfNextDefence(turns, target, i);

				if (next >= 0)
				{
					if (next != i + 1)
					{
						// It repeats at any point other than immediately next

						if (next < defence.Count)
						{
							// There are other cards between the current defence card and this one
							defence.Insert(next, target);
						}
						else
						{
							// This repeat needs to happen after all other defence cards
							defence.Add(target);
						}

						++defenceIndex;
					}
				}
				else
				{
					var item = target.GetComponent<CombatSkillItem>();

					if (item != null)
					{
						// Get rid of the card if it won't be used again
						item.Vanish(false);
					}
				}

				// Avatar entries are not stacked, since MoveToStart ignores them and they stay
				// where they are.
				if (i + 1 < turns.Count && turns[i + 1].B != target && !IsAvatar(target))
				{
					StartCoroutine(StackUpCards(defence, !leftAttacking, defenceIndex++));
				}

				yield return new WaitForSeconds(0.2f);

				if (m_CageCam != null)
				{
					// The loop exits only once both the camera is done (or camera use is off) and
					// Collide has set m_MoveFinished; && binds tighter than ||, so with no camera
					// allowed this waits on m_MoveFinished alone.
					while (!m_CageCam.Complete && Singleton<CombatInfo>.Instance.AllowCamera || !m_MoveFinished)
					{
						yield return null;
					}
				}
			}
			else
			{
				break;
			}
		}
	}

	private void PerformKOSub(OffenceHolder holder, MoveWinnerInfo result)
	{
		var prefix = Singleton<CombatInfo>.Instance.Director.KOPathPrefix;

		m_CageCam.ToggleComplete(false);
		m_CageCam.Stop();
		ToggleAllSkills(false);

		var name = string.Empty;
		var currentResult = holder.CurrentResult;
		var offense = currentResult.Offense();

		var isSparring = Singleton<TrainingInfo>.Instance.IsSparring && 
			!Singleton<TrainingInfo>.Instance.Session.IsGatekeeper;
		var sub = offense.HasSecondary(SecondaryType.Submission);

		if (sub)
		{
			// Sub KO is straight into a minigame
			name = prefix + "KO-Submission";
		}
		else
		{
			// Play the fighter specific KO intro animation first
			name = prefix + "KO-Begin";
		}

		var side = holder.CurrentResult.LeftOffence ? "-Right" : "-Left";
		name += side;

		if (!sub)
		{
			m_Characters.KOBegin(holder.CurrentResult.LeftOffence);
		}

		// Play the camera animation that shows who ko'ed who
		CameraMan.Instance.PlayPath(name, 0f, 1f, delegate
		{
			Action action = () =>
			{
				m_HasMinigame = true;

				// Commentary about to start minigame
				Singleton<CombatInfo>.Instance.Director.Commentary(CommType.MinigameStart, holder.CurrentResult);

				// KO Sub opportunity (single turn minigame)
				if ((int)GameState.User.Tutorial.GetPersistence() < (int)TutorialState.KOSubmission)
				{
					TutorialCheckForKOSub(holder);
				}
				else
				{
					CheckForKOSub(holder, isSparring);
				}
			};

			if (!sub)
			{
				if (!isSparring)
				{
					// Play the second stage KO animation, showing the person on the receiving end of the move, then 
					// starting the minigame
					m_Characters.KOIntro(holder.CurrentResult.LeftOffence);
					CameraMan.Instance.PlayPath(prefix + "KO-Intro" + side, 0f, 1f, delegate
					{
						action.AttemptInvoke();

						CameraMan.Instance.PlayPath(prefix + "KO-Minigame" + side);
					});
				}
				else
				{
					OnMinigameComplete(true, holder);
				}
			}
			else
			{
				// Sub KOs don't have a figher specific intro animation, so play the minigame immediately
				if (!isSparring)
				{
					// Show the minigame
					action.AttemptInvoke();
				}
				else
				{
					OnMinigameComplete(true, holder);
				}
			}
		});
	}

	private void TutorialCheckForKOSub(OffenceHolder holder)
	{
		m_Hud.HideSkills(true, true);

		// In the tutorial, only have a minigame if the conditions are right
		if (holder.CurrentResult.PlayerEffects.KOAvailable)
		{
			// Play the dialogue for this point as well so the message and minigame are synched
			GameState.User.Tutorial.IncreaseEventIndex();
			PrefabSingleton<Dialogger>.Instance.TutorialEvent(null, null);

			SpawnMinigame(m_TutorialKOMinigame, success =>
			{
				OnMinigameComplete(success, holder);
			}, 0f, holder);
		}
		else
		{
			// No KO opportunity, continue combat
			OnMinigameComplete(false, holder);
		}
	}

	private void CheckForKOSub(OffenceHolder holder, bool isSparring)
	{
		if (holder.CurrentResult.PlayerEffects.KOAvailable)
		{
			// Show the minigame
			KOWithGame(holder);
		}
		else if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP && 
			Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
		{
			// Do a random check for opponent KO opportunity
			// Only do the check against the AI though
			// if it's sparring just let the player win
			if (!isSparring)
			{
				UnityExtensions.WaitFor(this, Utilities.GetRandom(3, 5), () =>
				{
					var roll1 = Utilities.GetRandomBool();
					var target = GameObject.Find("CombatManager");

					if (target != null)
					{
						var manager = target.GetComponent<CombatManager>();
						if (manager != null)
						{
							var ai = manager.ComputerAI as ThoughtfulAi;
							if (ai != null)
							{
								// The random roll is only a fallback; when the computer player is
								// a ThoughtfulAi its IsKoed answer replaces it.
								roll1 = ai.IsKoed();
							}
						}
					}

					OnMinigameComplete(roll1, holder);
				});
			}
			else
			{
				OnMinigameComplete(true, holder);
			}
		}
		else
		{
			// PvP needs to check against against Kimura
			PollKoas(success =>
			{
				OnMinigameComplete(success, holder);
			}, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
		}
	}

	private void KOWithGame(OffenceHolder holder)
	{
		var callback = new Action<bool>(success =>
		{
			OnMinigameComplete(success, holder);
		});

		var offense = holder.CurrentResult.Offense();

		// Play the attack buff if the KO attempt has something to do with submissions
		m_Hud.Fx.PlayFxForMinigame(offense.Secondary.Attribute, () =>
		{
			var match = Singleton<CombatInfo>.Instance.Match;

			if (match.Type != MatchType.Spectate)
			{
				var player = Singleton<CombatInfo>.Instance.Match.Player;
				// Percentage of health lost, e.g. 30 of 120 left gives 100 - 25 = 75.
				var healthMissing = 100 - (player.Health / (float)player.MaxHealth * 100);

				if (match.Type == MatchType.PvP)
				{
					// Send the results to Kimura in case the opponent has already submitted theirs
					var orig = callback;

					// In PvP the minigame result is posted to Kimura first, and the original
					// callback only runs after the post succeeds.
					callback = (result) =>
					{
						PostKoas(result, orig, match);
					};
				}

				// Show the minigame
				SpawnMinigame(m_KOMinigame, callback, healthMissing, holder);
			}
			else
			{
				PollKoas(callback, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
			}
		});
	}

	private void SpawnMinigame(GameObject prefab, Action<bool> callback, float healthMissing, OffenceHolder holder)
	{
		var obj = Utilities.Clone<CombatMinigame>(prefab);
		var rect = obj.GetRect();

		rect.SetParent(m_Hud.Canvas);
		rect.anchoredPosition3D = Vector3.zero;
		rect.localRotation = Quaternion.identity;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		obj.Initialise(callback, healthMissing, holder.CurrentResult.Offense().MoveInfo);
	}

	private void OnMinigameComplete(bool success, OffenceHolder holder)
	{
		if (holder.CurrentResult.PlayerEffects.KOAvailable)
		{
			// Reset the ko opportunity flags
			holder.CurrentResult.PlayerEffects.KOSuccess = !success;
		}

		if (holder.CurrentResult.OpponentEffects.KOAvailable)
		{
			holder.CurrentResult.OpponentEffects.KOSuccess = !success;

			if (holder.CurrentResult.OpponentEffects.KOSuccess)
			{
				// One task is to KO the opponent, so refresh the objectives to show it as complete
				m_Hud.RefreshObjectives();
			}
		}

		Action callback = delegate
		{
			// Return control to the combat manager
			m_HasMinigame = false;

			// If the callback was a loss it was a win to the player attempting the KO
			m_KOed = !success;
		};

		PrefabSingleton<EffectManager>.Instance.StopSubmission();

		KOAttempt(success, holder.CurrentResult, callback);

		// Reset the screen
		ToggleAllSkills(true);
		m_CageCam.ToggleComplete(true);
	}

	private void PostKoas(bool result, Action<bool> callback, Match match)
	{
		MonoSingleton<Kimura>.Instance.PostKoas(m_CurrentTurn, match.Rounds.Count, match.TurnCount, result, delegate
		{
			// Call whatever callback was set up for the minigame
			callback.AttemptInvoke(result);
		}, delegate
		{
			// A failed post is retried by calling PostKoas again with the same values, with no
			// limit on attempts.
			PostKoas(result, callback, match);
		});
	}

	private void PollKoas(Action<bool> callback, string fighterId)
	{
		var match = Singleton<CombatInfo>.Instance.Match;

		MonoSingleton<Kimura>.Instance.PollKoas(fighterId, m_CurrentTurn, match.Rounds.Count, match.TurnCount, callback, delegate
		{
			// Polling is retried with no limit on attempts until Kimura returns a result.
			PollKoas(callback, fighterId);
		});
	}

	private System.Collections.IEnumerator StackUpCards(List<GameObject> cards, bool leftAttacking, int startingIndex)
	{
		// Move the cards so they're queued off to one side of the screen
		for (var i = startingIndex; i < cards.Count; ++i)
		{
			var index = i - startingIndex;
			// Only the first stacking uses the slower StackUpTime; later calls shift an existing
			// queue forward using QueueTime.
			var time = startingIndex > 0 ? QueueTime : StackUpTime;

			MoveToStart(cards[i], index, leftAttacking, time);

			yield return new WaitForSeconds(StackUpDelay);
		}
	}

	private void MoveToStart(GameObject item, int index, bool left, float time, Action callback = null)
	{
		if (!IsAvatar(item))
		{
			item.GetComponent<CombatObject>().ParentToExchange(index);

			var startPos = GetStartPos(index, left);

			item.Create<MoveTween>(time, EaseType.QuadInOut).Initialise(startPos, MoveType.Anchor);
			// Each card further back in the queue shrinks by 0.1 of its scale, reusing
			// StackUpDelay as the step, so index 3 is scaled to 0.7.
			item.Create<ScaleTween>(time, callback).Initialise(1f - index * StackUpDelay);

			var comp = item.GetComponent<CombatSkillItem>();
			if (comp != null)
			{
				// Once the skill gets up to the exchange zone it shouldn't appear as weak anymore
				comp.StopFxWeakness();
				comp.Appear(false);
			}
		}
	}

	private static Vector3 GetStartPos(int index, bool left)
	{
		// Start position is just outside the view area at the side it is attacking from, sliding in a little deeper 
		// for each one

		var dir = left ? -1 : 1;

		// Each queued card sits 16 units further out and 60 units higher, e.g. index 2 on the left
		// gives (-482, 150).
		var x = dir * (450f + index * 16f);
		var y = 30f + (index * 60f);

		return new Vector3(x, y);
	}

	private void AnimateScene(OffenceHolder holder, bool leftAttacking, CagePosition leftPos, CagePosition rightPos, GameObject target, CagePosition newLeft)
	{
		if (m_Characters != null)
		{
			if (holder.Offense != null)
			{
				m_AllSkills.Remove(holder.Offense);
			}

			if (target != null)
			{
				m_AllSkills.Remove(target);
			}
			 
			// If this is the first move, or a direct attack (no cage), skip the transition and do the move instantly
			if (leftPos != CagePosition.Standing && rightPos != CagePosition.Standing)
			{
				var transitionPos = GetTransitionPos(holder, leftPos, rightPos, leftAttacking);

				// An even first value means the transition can be shown as a plain collision; an
				// odd one needs the sliding cage transition, and m_TransitionDone stays false
				// until PlayWinnerAnim runs at the end of it.
				if (transitionPos.A % 2 == 0)
				{
					// It's possible to get from one side to the other, even if it's not horizontal
					// so just show a close up of the collision and do the move
					StartCameras(holder);
					StartCoroutine(Collide(holder, leftAttacking, target, () => PlayWinnerAnim(holder)));
				}
				else
				{
					m_TransitionDone = false;

					// Show sliding the camera and the cage
					var camera = new Action(() =>
					{
						StartCameras(holder);

						// Allow the skills to remain onscreen to give the fighting a bit more definition while 
						// the characters are transitioning
						StartCoroutine(Collide(holder, leftAttacking, target));
					});

					m_Characters.PerformTransition(transitionPos.A, transitionPos.B, newLeft, leftPos, () => PlayWinnerAnim(holder), camera);
				}
			}
			else
			{
				StartCameras(holder);
				StartCoroutine(Collide(holder, leftAttacking, target, () => PlayWinnerAnim(holder)));
			}
		}
	}

	private void StartCameras(OffenceHolder holder)
	{
		if (Singleton<CombatInfo>.Instance.AllowCamera)
		{
			// Get the info for the winning skill
			var result = GetWinningSkill(holder);
			var extra = result.Winner.MoveInfo;

			// Don't play the transition animation if it's going to skip a minigame and be a KO
			var skipTransition = false;

			if (holder.CurrentResult.KOAvailable())
			{
				// Player KO attempts take priority (player can KO themself)
				if (holder.CurrentResult.PlayerEffects.KOAvailable)
				{
					// Check if the winning player is about to get KOed, and if so dismiss the cam animation
					if (Singleton<CombatInfo>.Instance.Match.Player.Health - holder.CurrentResult.Reduction <= 0)
					{
						skipTransition = true;
					}
				}
				else if (holder.CurrentResult.OpponentEffects.KOAvailable)
				{
					// Same for opponent
					if (Singleton<CombatInfo>.Instance.Match.Opponent.Health - holder.CurrentResult.Reduction <= 0)
					{
						skipTransition = true;
					}
				}
			}

			if (!holder.CurrentResult.KOAvailable() || skipTransition)
			{
				// Close Cam Animation
				PrefabSingleton<EffectManager>.Instance.StopSubmission();

				m_CageCam.SetInnerCircle(result.Winner);
			}
			else if (holder.CurrentResult.KOAvailable())
			{
				// Start the KO minigame
				m_HasMinigame = true;

				m_CageCam.SetInnerCircle(result.Winner);

				// The KO sequence begins only after the winning move's camera clip has run for its
				// full duration.
				UnityExtensions.WaitFor(this, extra.Camera.Duration, () => PerformKOSub(holder, result));
			}
		}
	}

	private void ToggleAllSkills(bool toggle)
	{
		// Only show the ones on mats so the tutorial presentation can continue
		for (var i = 0; i < m_AllSkills.Count; ++i)
		{
			var item = m_AllSkills[i].GetComponent<CombatSkillItem>();

			if (item != null)
			{
				if (!toggle)
				{
					item.Vanish(false);
				}
				else
				{
					item.Appear(false);
				}
			}
		}
	}

	private Tuple<int, int> GetTransitionPos(OffenceHolder holder, CagePosition leftPos, CagePosition rightPos, bool leftAttacking)
	{
		var result = GetWinningSkill(holder);

		var left = 0;
		var right = 0;

		var dir = (int) result.Winner.Move.Position;
		var flip = (int) result.Winner.Move.Position.FlipPosition();

		if (result.LeftWon)
		{
			left = (int) leftPos + dir;
			right = (int) rightPos + flip;
		}
		else
		{
			left = (int) leftPos + flip;
			right = (int) rightPos + dir;
		}

		// Transitions should only happen with a change in perspective (up / down instead of left / right)
		if (result.LeftWon)
		{
			// A winning position below the current one negates both values, which flips the parity
			// test in AnimateScene.
			if (dir < (int) leftPos)
			{
				left *= -1;
				right *= -1;
			}
		}
		else if (dir < (int) rightPos)
		{
			left *= -1;
			right *= -1;
		}

		return Tuple.Create(left, right);
	}

	private Tuple<CagePosition, CagePosition> GetNewPosition(OffenceHolder holder, bool leftAttacking, CagePosition leftPos, CagePosition rightPos)
	{
		if (leftPos != CagePosition.Standing && rightPos != CagePosition.Standing)
		{
			var result = GetWinningSkill(holder);
			var position = result.Winner.Move.Position;

			if (result.LeftWon)
			{
				return Tuple.Create(position, position.FlipPosition());
			}

			return Tuple.Create(position.FlipPosition(), position);
		}

		return Tuple.Create(leftPos, rightPos);
	}

	private MoveWinnerInfo GetWinningSkill(OffenceHolder holder)
	{
		var leftAttacking = holder.CurrentResult.LeftOffence;

		var bottom = holder.CurrentResult.BottomSkill;
		var top = holder.CurrentResult.TopSkill;

		var leftOffense = false;

		Skill skill = null;

		// Defence damage above zero gives the win to the attacking side; otherwise, including no
		// damage at all, it goes to the defending side.
		if (holder.CurrentResult.GetDefenseDamage() > 0)
		{
			leftOffense = leftAttacking;
		}
		else if (holder.CurrentResult.GetOffenseDamage() > 0 || holder.CurrentResult.GetDefenseDamage() == 0)
		{
			leftOffense = !leftAttacking;
		}

		if (leftOffense)
		{
			if (bottom != null)
			{
				skill = bottom.Skill;
			}
		}
		else if (!leftOffense)
		{
			if (top != null)
			{
				skill = top.Skill;
			}
		}

		return new MoveWinnerInfo(leftAttacking, skill, leftOffense);
	}

	private void PlayWinnerAnim(OffenceHolder holder)
	{
		var result = GetWinningSkill(holder);

		m_Hud.Fx.PlayFxForTurn(holder, result);
		PrefabSingleton<SFXManager>.Instance.Impact(result.Winner, holder.CurrentResult.Reduction);

		// Stop the collision moving to free up the animator
		m_TransitionDone = true;

		// Start flavor text about end impact
		Singleton<CombatInfo>.Instance.Director.Commentary(CommType.AnimationStarted, holder.CurrentResult);

		m_Characters.PerformMove(result.LeftOffense, result.Winner, holder.CurrentResult.Offense(), result.LeftWon,
			holder.CurrentResult.Reduction, holder.CurrentResult.Defense());
	}

	private System.Collections.IEnumerator Collide(OffenceHolder holder, bool leftAttacking, GameObject target, Action callback = null)
	{
		m_MoveFinished = false;

		// Both hit the cage (move off screen)
		ExchangeAnimations.Basic(holder.Offense, target, leftAttacking, CollisionTime);

		m_Hud.RefreshObjectives();

		yield return new WaitForSeconds(CollisionTime);

		callback.AttemptInvoke();

		var result = GetWinningSkill(holder);

		holder.UpdateCardValues(m_Characters);

		Impact(holder.CurrentResult);

		Singleton<CombatInfo>.Instance.Director.Commentary(CommType.Impact, holder.CurrentResult);
		Singleton<CombatInfo>.Instance.Director.Commentary(CommType.General, Singleton<CombatInfo>.Instance.Match);

		// Winner moves forward
		var winner = result.Winner.Move.Category == Category.Offence ? holder.Offense : target;
		var loser = result.Winner.Move.Category == Category.Offence ? target : holder.Offense;

		ExchangeAnimations.Winner(winner, loser, result.LeftWon, CollisionTime);

		var value = holder.CurrentResult.Reduction;
		var isOffence = winner == holder.Offense;
		// Any offence damage is shown in place of the reduction and is always credited to the
		// offence card.
		if (holder.CurrentResult.GetOffenseDamage() > 0)
		{
			value = holder.CurrentResult.GetOffenseDamage();
			isOffence = true;
		}
		m_Hud.Fx.PlayDamageFx(isOffence, result.LeftWon, value);

		yield return new WaitForSeconds(CollisionTime);

		holder.CleanCards();

		m_MoveFinished = true;
	}

	private static int IndexOfNextDefence(List<Tuple<OffenceHolder, GameObject>> turns, GameObject defence, int index)
	{
		for (var i = index + 1; i < turns.Count; ++i)
		{
			if (turns[i].B == defence)
			{
				return i;
			}
		}

		return -1;
	}

	private static void ResetToOffscreen(List<GameObject> list)
	{
		for (var i = 0; i < list.Count; ++i)
		{
			if (!IsAvatar(list[i]))
			{
				var item = list[i].GetComponent<CombatObject>();

				item.ParentToOriginal();
				item.MoveToOffscreen(true);
			}
		}
	}

	public static bool IsAvatar(GameObject go)
	{
		// Avatar cards are recognised only by "Profile" appearing in their object name.
		return go.name.Contains("Profile");
	}
}
