/*
 * Spawns fight visuals from prefab fields assigned in the inspector. A particle set looked up for
 * a skill or a minigame state is split into trails and impacts, and each one is scheduled by its
 * own delay with WaitFor. Impacts also play sound and shake the camera. Stun stars are kept per
 * fighter in a keyed dictionary, and their spawn is queued as a world event that fires with the
 * first impact of the next set. ClearWorldEffects destroys all of them and drops any queued event.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class EffectManager : PrefabSingleton<EffectManager>
	{
		private const string Root = "Prefabs/Particles/";
		private const string Fight = Root + "Fight/";

		[SerializeField] private GameObject m_SuperMove;
		[SerializeField] private GameObject m_DefenseSmall;
		[SerializeField] private GameObject m_DefenseLarge;
		[SerializeField] private GameObject m_Takedown;
		[SerializeField] private GameObject m_Submission;
		[SerializeField] private GameObject m_ImpactTiny;
		[SerializeField] private GameObject m_ImpactSmall;
		[SerializeField] private GameObject m_ImpactLarge;
		[SerializeField] private GameObject m_TrailSmall;
		[SerializeField] private GameObject m_TrailMedium;
		[SerializeField] private GameObject m_TrailLarge;
		[SerializeField] private GameObject m_TrailBlue;
		[SerializeField] private GameObject m_Evade;
		[SerializeField] private GameObject m_Stun;
		[SerializeField] private GameObject m_Hold;
		[SerializeField] private GameObject m_Stamina;
		[SerializeField] private GameObject m_StunStars;
		private TwoStageParticleHandler m_SpawnedSub;
		/// <summary>
		/// Keys are "Stun" plus "P" or "O", so each fighter holds at most one stun effect.
		/// </summary>
		private Dictionary<string, GameObject> m_WorldParticles = new Dictionary<string, GameObject>();
		/// <summary>
		/// Set by VisibleEffects and consumed by the first impact callback, so a stun from one
		/// result appears together with the next hit.
		/// </summary>
		private Action m_WorldEvent;

		public GameObject OffenseParticle { get; private set; }
		public GameObject DefenseParticle { get; private set; }
		public GameObject SecondaryParticle { get; private set; }

		//============================================================================================================
		public GameObject Spawn(GameObject effectPrefab)
		{
			var obj = Utilities.Clone(effectPrefab);
			return obj;
		}

		/// <summary>
		/// Snaps the clone to the parent's origin with unit local scale. eulerAngles is in world
		/// space, so the rotation is zeroed in the world and does not follow the parent.
		/// </summary>
		public GameObject Spawn(GameObject effectPrefab, Transform parent)
		{
			var obj = Spawn(effectPrefab);
			if (obj != null)
			{
				obj.transform.parent = parent;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.eulerAngles = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				return obj;
			}
			else
				return null;
		}

		/// <summary>
		/// The world position is set before parenting, and the parent setter keeps that world
		/// position.
		/// </summary>
		public GameObject Spawn(GameObject effectPrefab, Vector3 position)
		{
			var obj = Spawn(effectPrefab);
			if (obj != null)
			{
				obj.transform.position = position;
				obj.transform.parent = transform;
				return obj;
			}
			else
				return null;
		}

		/// <summary>
		/// Here the position is local to the parent: SetParent keeps the world pose, and
		/// localPosition then overrides it.
		/// </summary>
		public GameObject Spawn(GameObject effectPrefab, Vector3 position, Transform parent)
		{
			var obj = Utilities.Clone(effectPrefab);
			obj.transform.SetParent(parent);
			obj.transform.localPosition = position;
			return obj;
		}

		public GameObject Spawn(GameObject effectPrefab, Vector3 position, Transform parent, Vector3 rotation)
		{
			var obj = Spawn(effectPrefab, position, parent);
			obj.transform.localRotation = Quaternion.Euler(rotation);
			return obj;
		}

		/// <summary>
		/// The winner of the exchange is treated as the attacker, so the winner's attachment points
		/// host the entries marked Player and the loser's host the rest.
		/// </summary>
		public void SpawnMoveParticle(Skill skill, CombatFighterManager fighters, bool playerWon, int damage, int index)
		{
			var info = skill.MoveInfo.Particle.GetSet(index);

			SpawnCorrectParticle(info, playerWon ? fighters.Player.Attachments : fighters.Opponent.Attachments, playerWon ? fighters.Opponent.Attachments : fighters.Player.Attachments, damage, skill);
		}

		public void SpawnMinigameParticle(MinigameFighterController fighter, MinigameType minigame, Discipline discipline, int state)
		{
			// For state 2 the key is the lowercased minigame, then the lowercased discipline, then
			// "2", joined by hyphens.
			var key = minigame.ToString().ToLower() + '-' + discipline.ToString().ToLower() + '-' + state.ToString();
			var info = Data.Instance.Combat.GetParticleInfo(key).GetSet(0);

			if (info != null)
			{
				// Skill "m1" with damage 5 gives the impacts a skill for sound, and a shake
				// strength of 20 unless that skill's category is Defence.
				var dummyMove = Data.Instance.Skills.GetSkill("m1");
				SpawnCorrectParticle(info, fighter.Attachments, null, 5, dummyMove);
			}
		}

		void SpawnCorrectParticle(ParticleSet info, Dictionary<Locations, Transform> attacker, Dictionary<Locations, Transform> defender, int damage, Skill skill)
		{
			// Cancels trail and impact callbacks still pending from a previous set, along with any
			// other coroutine on this manager.
			StopAllCoroutines();
			Trails(info.Trails, attacker, defender);
			Impacts(info.Impacts, attacker, defender, skill, damage);
		}

		void PlaySFX(Skill skill, int value)
		{
			if(skill != null)
			{
				SFXManager.Instance.Impact(skill, value);
			}
		}

		void Shake(Skill skill, int value)
		{
			if(skill != null)
			{
				var camera = CameraMan.Instance.MainCam.gameObject;

				// Damage below 5 shakes with 10, otherwise with 20, and defence moves override
				// this to 1. For example, damage 3 gives 10, and damage 7 on a defence move gives
				// 1.
				int amount = value < 5 ? 10 : 20; //Temp values
				if(skill.Move.Category == Category.Defence)
				{
					amount = 1;
				}

				camera.Shake(amount, ObjectShake.Type.All);
			}
		}

		void Trails(List<TrailInfo> trails, Dictionary<Locations, Transform> attacker, Dictionary<Locations, Transform> defender)
		{
			for (int i = 0; i < trails.Count; i++)
			{
				// Copies the loop index so each delayed lambda captures its own entry; a for-loop
				// variable is shared across iterations.
				var index = i;
				// Time.x is the delay before spawning, and Time.y becomes the trail's clean time
				// through Initialise.
				this.WaitFor(trails[index].Time.x, () =>
				{
					if (trails[index].Type == TrailType.None)
						return;

					var prefab = GetTrailPrefab(trails[index].Type);
					if (prefab != null)
					{
						var dict = trails[index].Player ? attacker : defender;
						var particle = Spawn(prefab, Vector3.zero, dict[trails[index].AttachPoint]);

						if (particle != null)
						{
							particle.GetComponent<TrailHandler>().Initialise(trails[index].Time.y);
						}
						else
						{
							Debug.LogError("No Trail Available!!! " + trails[index].Type);
						}
					}
					else
					{
						Debug.LogError("No Prefab Available!!! " + trails[index].Type);
					}
				});
			}
		}

		void Impacts(List<ImpactInfo> impacts, Dictionary<Locations, Transform> attacker, Dictionary<Locations, Transform> defender, Skill skill, int damage)
		{
			for (int i = 0; i < impacts.Count; i++)
			{
				var index = i;
				this.WaitFor(impacts[index].ImpactTime, () =>
				{
					// Only the first impact of a set flushes the queued world event. It is cleared
					// afterwards so it runs once.
					if(index == 0)
					{
						m_WorldEvent.AttemptInvoke();
						m_WorldEvent = null;
					}

					var type = impacts[index].Type;
					if (type == ParticleType.None)
						return;

					var prefab = GetImpactPrefab(type);
					if (prefab != null)
					{
						var dict = impacts[index].Player ? attacker : defender;
						// SuperMove is turned 180 degrees about local Y; every other impact takes
						// the attach point's rotation.
						var particle = Spawn(prefab, impacts[index].Offset, dict[impacts[index].AttachPoint], type == ParticleType.SuperMove ? new Vector3(0, 180, 0) : Vector3.zero);

						if (particle != null)
						{
							// Defence, evade, takedown and submission effects are detached into
							// world space so they stay where they spawned. Other impacts follow
							// their attach point.
							bool worldspace = true;
							if (type != ParticleType.DefenseLarge && type != ParticleType.DefenseSmall && type != ParticleType.Evade && type != ParticleType.Takedown && type != ParticleType.Submission)
							{
								worldspace = false;
							}

							if (worldspace)
							{
								particle.transform.SetParent(null); //In worldspace with correct transform
							}

							// Sound and shake fire for each spawned impact, so a set with three
							// impacts plays them three times.
							PlaySFX(skill, damage);
							Shake(skill, damage);
							particle.GetComponent<EffectHandler>().Play();
						}
						else
						{
							Debug.LogError("No Particle Available!!! " + type);
						}
					}
					else
					{
						Debug.LogError("No Prefab Available!!! " + type);
					}
				});
			}
		}

		/// <summary>
		/// Unmapped types return null, which the trail callback logs as an error.
		/// </summary>
		GameObject GetTrailPrefab(TrailType type)
		{
			switch (type)
			{
				case TrailType.OrangeSmall:
					return m_TrailSmall;
				case TrailType.OrangeMedium:
					return m_TrailMedium;
				case TrailType.OrangeLarge:
					return m_TrailLarge;
				case TrailType.Blue:
					return m_TrailBlue;
				default:
					return null;
			}
		}

		GameObject GetImpactPrefab(ParticleType type)
		{
			switch (type)
			{
				case ParticleType.ImpactTiny:
					return m_ImpactTiny;
				case ParticleType.ImpactSmall:
					return m_ImpactSmall;
				case ParticleType.ImpactLarge:
					return m_ImpactLarge;
				case ParticleType.DefenseSmall:
					return m_DefenseSmall;
				case ParticleType.DefenseLarge:
					return m_DefenseLarge;
				case ParticleType.Submission:
					return m_Submission;
				case ParticleType.Takedown:
					return m_Takedown;
				case ParticleType.SuperMove:
					return m_SuperMove;
				case ParticleType.Evade:
					return m_Evade;
				case ParticleType.Stun:
					return m_Stun;
				case ParticleType.Hold:
					return m_Hold;
				case ParticleType.Stamina:
					return m_Stamina;
				default:
					return null;
			}
		}

		/// <summary>
		/// Plays the next stage of the held two-stage effect once, then drops the reference so
		/// later calls do nothing.
		/// </summary>
		public void StopSubmission()
		{
			if (m_SpawnedSub != null)
			{
				m_SpawnedSub.Play();
				m_SpawnedSub = null;
			}
		}

		/// <summary>
		/// Stun stars are queued only for a standing, non-KO result with positive stun; any other
		/// result destroys that fighter's stars at once. For example, stun 2 while standing queues
		/// "StunP", and stun 0 removes it.
		/// </summary>
		public void VisibleEffects(ResultEffects effects, Dictionary<Locations, Transform> parents, bool isPlayer)
		{
			var stun = effects.Stun;
			var tag = isPlayer ? "P" : "O";

			if (stun > 0 && effects.Position == CagePosition.Standing && !effects.KOAvailable)
			{
				m_WorldEvent = () =>
				{
					var stunOffset = new Vector3(-34, 10, 4); //Need calibration
					// Prevents a second set of stars when the same fighter is stunned in
					// consecutive results.
					if (!m_WorldParticles.ContainsKey("Stun" + tag))
					{
						// The offset is local to the hip bone.
						var stun2 = Spawn(m_StunStars, stunOffset, parents[Locations.Hip]);
						stun2.transform.SetParent(parents[Locations.Hip]);
						m_WorldParticles.Add("Stun" + tag, stun2);
					}
				};
			}
			else if (m_WorldParticles.ContainsKey("Stun" + tag))
			{
				Destroy(m_WorldParticles["Stun" + tag]);
				m_WorldParticles.Remove("Stun" + tag);
			}
		}

		public void ClearWorldEffects()
		{
			// Destroying inside the loop is allowed because the dictionary is not modified; it is
			// only replaced after the loop.
			foreach (var key in m_WorldParticles.Keys)
			{
				Destroy(m_WorldParticles[key]);
			}
			m_WorldParticles = new Dictionary<string, GameObject>();

			m_WorldEvent = null;
		}
	}
}
