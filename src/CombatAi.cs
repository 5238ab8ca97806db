/*
 * Holds one side of a fight for the AI: its fighter, cage position, move pool, drawn skills,
 * chosen skills, and offence or defence state. Initialise must run first, because it creates the
 * DrawSystem that GetSkills, ClearUsedSkills and SetDrawDiscipline use. SetOpponent links two
 * instances, so a subclass can read the other side's Chosen list and fighter.
 */
using System.Collections.Generic;

public class CombatAi
{
    #region DATA
    /// <summary>
    /// Passed to ChangeStaminaModifier once for each matching weak body part.
    /// </summary>
    private const int WeaknessBonus = -2;
    #endregion

    #region OBJECTS
    protected Fighter m_Fighter;
    protected DrawType m_Draw;
    private DrawSystem m_DrawSystem;
    #endregion

    public CombatAi()
    {

    }

    #region PROPERTIES
    public Fighter Fighter { get => m_Fighter; }
    public CagePosition Position { get; private set; }
    public List<Skill> Skills { get; private set; }
    protected CombatAi m_Opponent { get; private set; }
    public MovePool Pool { get; private set; }
    public List<Skill> Chosen { get; private set; }
    public Category State { get; private set; }
    public bool Offense { get => State == Category.Offence; }
    #endregion

    #region LOGIC
    public void Initialise(Fighter fighter)
    {
        m_Fighter = fighter;
        ResetPosition();
        m_DrawSystem = new DrawSystem();
        m_DrawSystem.Initialise(this);
    }

    public void SetDrawDiscipline(Discipline disc)
    {
        m_DrawSystem.Initialise(this, disc);
    }

    public void SetState(Category state)
    {
        State = state;
    }

    public void ResetPosition()
    {
        SetPosition(CagePosition.Standing);
    }

    /// <summary>
    /// None is ignored and leaves both position and pool unchanged. Standing maps to the Standing
    /// pool, and every other position maps to Ground.
    /// </summary>
    public void SetPosition(CagePosition position)
    {
        if (position != CagePosition.None)
        {
            Position = position;

            if (position == CagePosition.Standing)
            {
                Pool = MovePool.Standing;
            }
            else
            {
                Pool = MovePool.Ground;
            }
        }
    }

    public void SetOpponent(CombatAi opponent)
    {
        m_Opponent = opponent;
    }

    public void SetChosen(List<Skill> chosen)
    {
        Chosen = chosen;
    }

    public void ClearUsedSkills()
    {
        m_DrawSystem.ClearUsed();
    }

    public List<Skill> GetSkills(bool isFeint)
    {
        List<Skill> result = m_DrawSystem.GetSkills(isFeint, m_Draw);
        // Each drawn skill is cloned, so edits such as ApplyWeakness do not reach the DrawSystem's
        // copies.
        result = result.Extract(s => Skill.Clone(s));

        // A feint draw is returned but never replaces Skills, so the real hand survives.
        if (!isFeint)
            Skills = result;

        return result;
    }

    /// <summary>
    /// Skipped on defence. A skill that hits two weak parts gets the bonus twice, a total of -4.
    /// </summary>
    public void ApplyWeakness(List<Skill> skills, ResultEffects opponentEffects)
    {
        if (State == Category.Defence)
            return;

        List<BodyPart> weaknesses = ResultEffects.Weaknesses;
        for (int i = 0; i < skills.Count; i++)
        {
            for (int j = 0; j < weaknesses.Count; j++)
            {
                if (opponentEffects.GetWeakness(weaknesses[j]) && skills[i].HasTarget(weaknesses[j]))
                {
                    skills[i].ChangeStaminaModifier(WeaknessBonus);
                }
            }
        }
    }

    public void SetSkills(List<Skill> skills)
    {
        Skills = skills;
    }

    public DrawType GetDraw()
    {
        return m_Draw;
    }

    public void SetDraw(DrawType type)
    {
        m_Draw = type;
    }
    #endregion
}
