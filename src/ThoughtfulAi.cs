/*
 * Base for computer fighters that pick moves by weighing skills. ChooseMoves empties the chosen
 * list and both holder lists, filters each side's skills with ByStamina using its current stamina,
 * and on defence drops single-target skills aimed at body parts the opponent's filtered skills
 * cannot reach. It then calls the WeightSkills and GetChoice hooks, which are empty here, and
 * returns m_Chosen as they left it. LinkMoves ties holders that share a target, and IsKoed rolls
 * against a health-dependent chance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TSU;

public abstract class ThoughtfulAi : ComputerAi
{
	private const string Json =
		"{\"Damage\":\"0.58\",\"Defense\":\"0.52\",\"Target\":{\"v1\":\"0.8\",\"v2\":\"1\"},\"Critical\":{\"v1\":\"0.46\",\"v2\":\"0.58\"},\"Evade\":{\"v1\":\"6.7\",\"v2\":\"0\"},\"Overload\":{\"v1\":\"0\",\"v2\":\"0\"},\"Stun\":{\"v1\":\"1.1\",\"v2\":\"0\"},\"Combo\":{\"v1\":\"0.58\",\"v2\":\"0\"},\"Feint\":{\"v1\":\"0.58\",\"v2\":\"0\"},\"Counter\":{\"v1\":\"0.65\",\"v2\":\"0\"},\"Harden\":{\"v1\":\"0.34\",\"v2\":\"0\"},\"Stamina\":{\"v1\":\"1\",\"v2\":\"0\"},\"Transition\":{\"v1\":\"0\",\"v2\":\"0\"},\"Submission\":{\"v1\":\"0\",\"v2\":\"1\"},\"Takedown\":{\"v1\":\"0.35\",\"v2\":\"0\"},\"CleanHit\":{\"v1\":\"0\",\"v2\":\"0\"},\"Sweep\":{\"v1\":\"0.43\",\"v2\":\"0\"},\"DefenseTransition\":{\"v1\":\"0.43\",\"v2\":\"0\"},\"Hold\":{\"v1\":\"1\",\"v2\":\"0\"}}";

	protected AIWeights m_Weights;

	public List<SkillWeightHolder> m_MyHolders{ get; protected set; }
	public List<SkillWeightHolder> m_OpponentHolders{ get; protected set; }
	public abstract float KOSubHealthPercent{ get; }
	public abstract float BeforePercent{ get; }
	public abstract float AfterPercent{ get; }
	
	/// <summary>
	/// Returns a new random value between TimerMin and TimerMax on every read.
	/// </summary>
	public float TimerPercent{
		get{
			return Utilities.GetRandom(TimerMin, TimerMax);
		}
	}
	
	protected abstract float TimerMin{ get; }
	protected abstract float TimerMax{ get; }
	
	/// <summary>
	/// m_Weights is filled only here, looked up by id in the shared Data instance.
	/// </summary>
	public void GetData(string id)
	{
		m_Weights = Singleton<Data>.Instance.Ai.GetWeight( id );
	}

	public override List<Skill> ChooseMoves()
	{
		m_Chosen = new List<Skill>();
		m_MyHolders = new List<SkillWeightHolder>();
		m_OpponentHolders = new List<SkillWeightHolder>();

		//Get skills by stamina.
		List<Skill> myFiltered = Skills.ByStamina( m_Fighter.Stamina );

		//This filters out all the skills the opponent CANNOT use. This has to be applied at this level as late as possible.
		List<Skill> oppFiltered = m_Opponent.Skills.ByStamina( m_Opponent.Fighter.Stamina );
		
		// Example: if the opponent's filtered skills only target Head and Torso, notAllowed is
		// [Leg], and each of my skills whose single target is Leg is removed; skills with several
		// targets stay.
		if (State == Category.Defence)
		{
			List<BodyPart> allowed = oppFiltered.GetAllTargets();
			List<BodyPart> notAllowed =  new List<BodyPart>(){BodyPart.Head, BodyPart.Torso, BodyPart.Leg}.Except( allowed ).ToList();
			for (int i = 0; i < notAllowed.Count; i++)
			{
				for (int j = 0; j < myFiltered.Count; j++)
				{
					if (myFiltered[j].Move.Targets.Count == 1 && myFiltered[j].HasTarget( notAllowed[i]))
					{
						myFiltered.RemoveAt( j );
						j--; // Alters for the iterator value when removed
					}
				}
			}
		}

		// Weights the filtered skills
		WeightSkills( myFiltered, oppFiltered );

		// Uses the specific AI to make a response
		GetChoice( oppFiltered );

		return m_Chosen;
	}

	/// <summary>
	/// Receives the stamina-filtered lists after m_MyHolders and m_OpponentHolders have been
	/// emptied; GetChoice runs after it.
	/// </summary>
	protected virtual void WeightSkills( List<Skill> myFiltered, List<Skill> oppFiltered )
	{

	}

	protected virtual void GetChoice( List<Skill> oppFiltered )
	{
		
	}
	
	/// <summary>
	/// Needs both holder lists filled first. Each pair that shares a target is linked in both
	/// directions, and AddLink skips duplicates.
	/// </summary>
	protected void LinkMoves()
	{
		for (int i = 0; i < m_MyHolders.Count; i++)
		{
			for (int j = 0; j < m_OpponentHolders.Count; j++)
			{
				if (m_MyHolders[i].Skill.HasAnyTarget( m_OpponentHolders[j].Skill.Move.Targets ))
				{
					m_MyHolders[i].AddLink( m_OpponentHolders[j] );
					m_OpponentHolders[j].AddLink( m_MyHolders[i] );
				}
			}
		}
	}

	/// <summary>
	/// Health is cast to float so the percent is not cut by integer division: 30 of 120 gives 25.
	/// Below KOSubHealthPercent the chance is AfterPercent, otherwise BeforePercent. It returns
	/// true when the roll from GetRandom(0, 100) is not above the chance.
	/// </summary>
	public bool IsKoed()
	{
		float percent = (float)Fighter.Health / (float)Fighter.MaxHealth * 100;
		float chance = BeforePercent;
		if (percent < KOSubHealthPercent)
		{
			chance = AfterPercent;
		}

		if (Utilities.GetRandom( 0, 100 ) > chance)
		{
			return false;
		}
		return true;
	}
}

/// <summary>
/// Weight is fixed at construction while ChoiceWeight is set later; Linked collects holders from
/// the other side that share a target.
/// </summary>
public class SkillWeightHolder
{
	public Skill Skill{ get; private set; }
	public double Weight{ get; private set; }
	public double ChoiceWeight{ get; private set; }
	public List<SkillWeightHolder> Linked{ get; private set; }

	public SkillWeightHolder( Skill skill, double weight )
	{
		this.Skill = skill;
		this.Weight = weight;

		Linked = new List<SkillWeightHolder>();
	}
	
	public void SetChoiceWeight( double weight )
	{
		this.ChoiceWeight = weight;
	}

	public void AddLink( SkillWeightHolder skill )
	{
		if (!Linked.Contains( skill ))
		{
			Linked.Add( skill );
		}
	}
}
