/*
 * Predicts how one of our cards fares against the opposing cards it meets. AiResult holds the
 * card, the opposing list and the outcome. Evaluate in each subclass fills in Won, Remaining,
 * Damage and whether our secondary fires, using attack or defence rules according to our move's
 * category. AiBestResult counts our Critical or Combo bonus when attacking, while AiWorstResult
 * drops it and treats any Evade as stopping the attack; both resolve defence the same way.
 * Evaluate must run before MySecondary is read, because Evaluate creates the pair.
 */
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using System.Collections.Generic;

abstract public class AiResult
{

    protected Skill m_Skill;
    protected List<Skill> m_OppSkill; 
    /// <summary>
    /// Starts at 0 and can end below 0 through opposing Counter cards; m_Remaining starts at our
    /// card's value and is worn down by each opposing card.
    /// </summary>
    protected int m_DamageDealt;
    protected int m_Remaining; 
    protected bool m_IWon;
    protected AiSecondaryPair m_MySecondary;
    protected AiSecondaryPair m_TheirSecondary;

    public abstract void Evaluate();

    public AiResult(Skill skill, List<Skill> opp)
    {
        m_Skill = skill;
        m_OppSkill = opp;
        m_IWon = false;
        m_Remaining = m_Skill.Value;
    }

    public bool Won
    {
        get { return m_IWon; }
    }

    public int Remaining
    {
        get { return m_Remaining; }
    }

    public int Damage
    {
        get { return m_DamageDealt; }
    }

    public AiSecondaryPair MySecondary
    {
        get { return m_MySecondary; }
    }

    public bool IsAttack
    {
        get { return m_Skill.Move.Category == Category.Offence; }
    }

    /// <summary>
    /// Returns the extra damage from a Critical or Combo secondary, marking it triggered when the
    /// card is our own; with Combo Value1 as a multiplier, a value of 3 and Value1 of 2 adds 6.
    /// </summary>
    protected int GetAddedSecondaryDamage(Skill skill)
    {
        switch (skill.Secondary.Attribute)
        {
            case SecondaryType.Critical:
                {
                    if (skill == m_Skill)
                    {
                        m_MySecondary.Trigger();
                    }
                    return (int)skill.Secondary.Value2;
                }
            case SecondaryType.Combo:
                {
                    if (skill == m_Skill)
                    {
                        m_MySecondary.Trigger();
                    }
                    return skill.Value * (int)skill.Secondary.Value1;
                }
            default:
                return 0;
        }
    }

    /// <summary>
    /// Hold, Stamina, Standup, Stun, Takedown, CleanHit and Sweep fire on any won attack; Knockout
    /// and Submission fire only when the attack was also undefended.
    /// </summary>
    protected void CheckAttackSecondary(Skill skill, bool undefended)
    {
        switch (skill.Secondary.Attribute)
        {
            case SecondaryType.Hold:
            case SecondaryType.Stamina:
            case SecondaryType.Standup:
            case SecondaryType.Stun:
            case SecondaryType.Takedown:
            case SecondaryType.CleanHit:
            case SecondaryType.Sweep:
                m_MySecondary.Trigger();
                break;
            case SecondaryType.Knockout:
            case SecondaryType.Submission:
                if (undefended)
                {
                    m_MySecondary.Trigger();
                }
                break;
            default:
                break;
        }
    }
}

public class AiBestResult : AiResult
{
    public AiBestResult(Skill skill, List<Skill> opp)
        : base(skill, opp)
    {

    }

    public override void Evaluate()
    {
        m_MySecondary = new AiSecondaryPair(m_Skill.Secondary.Attribute);

        if (IsAttack)
        {
            Attack();
        }
        else
        {
            Defense();
        }
    }

    private void Attack()
    {
        // The bonus is counted up front, so a Critical or Combo marks our secondary triggered even
        // if the attack then loses.
        int value = m_Skill.Value + GetAddedSecondaryDamage(m_Skill);
        for (int i = 0; i < m_OppSkill.Count; i++)
        {
            bool oppHarden = m_OppSkill[i].HasSecondary(SecondaryType.Harden);
            // A Combo against a Harden card with a higher value loses its bonus, and the reset
            // holds for later opposing cards.
            if (m_Skill.HasSecondary(SecondaryType.Combo) && oppHarden && m_Skill.Value < m_OppSkill[i].Value)
            {
                value = m_Skill.Value;
            }

            m_Remaining -= m_OppSkill[i].Value;
            // Once the remainder is used up, each Counter card met lowers the damage by its
            // Value1, so damage can end below 0.
            if (m_Remaining <= 0 && m_OppSkill[i].HasSecondary(SecondaryType.Counter))
            {
                m_DamageDealt -= (int)m_OppSkill[i].Secondary.Value1;
            }
        }

        if (m_Remaining > 0)
        {
            m_IWon = true;
            // Example: value 5 with Combo Value1 of 1 becomes 10; a block of 3 leaves 2, so damage
            // is 2 + 10 - 5 = 7.
            m_DamageDealt = m_Remaining + value - m_Skill.Value;
        }

        if (m_OppSkill.Count == 0)
        {
            m_Remaining = 0;
            m_DamageDealt = value;
            m_IWon = true;
        }

        if (m_IWon)
        {
            // Counts as undefended when damage reaches our base value, as it does with no
            // opposition or when the bonus covers the block.
            CheckAttackSecondary(m_Skill, m_DamageDealt >= m_Skill.Value);
        }

    }

    private void Defense()
    {

        for (int i = 0; i < m_OppSkill.Count; i++)
        {
            // Opposing attacks add their Critical or Combo bonus; their secondary is not ours, so
            // it leaves this pair untriggered.
            int value = m_OppSkill[i].Value + GetAddedSecondaryDamage(m_OppSkill[i]);
            m_Remaining -= value;
        }

        // Our card's value absorbs the attacks. With 0 or more left the block holds, and a Counter
        // deals its Value1 and adds it to the pair's worth. Example: a block of 4 against 3 plus a
        // Critical Value2 of 2 leaves -1, so 1 damage is taken.
        if (m_Remaining >= 0)
        {
            m_IWon = true;

            if (m_Skill.HasSecondary(SecondaryType.Counter))
            {
                m_DamageDealt = (int)m_Skill.Secondary.Value1;
                m_MySecondary.Trigger();
                m_MySecondary.AddWorth(m_Skill.Secondary.Value1);
            }
        }
        else
        {
            m_DamageDealt = m_Remaining * -1;
        }

        // Reinforce counts as a win even when the block was overrun, and leaves the overflow
        // damage in place.
        if (m_Skill.HasSecondary(SecondaryType.Reinforce))
        {
            m_MySecondary.Trigger();
            m_IWon = true;
        }

        if (m_OppSkill.Count == 0)
        {
            m_Remaining = m_Skill.Value;
        }
    }
}


public class AiWorstResult : AiResult
{
    public AiWorstResult(Skill skill, List<Skill> opp)
        : base(skill, opp)
    {

    }

    public override void Evaluate()
    {
        m_MySecondary = new AiSecondaryPair(m_Skill.Secondary.Attribute);

        if (IsAttack)
        {
            Attack();
        }
        else
        {
            Defense();
        }
    }

    /// <summary>
    /// No bonus is counted here. An Evade card zeroes the remainder and later cards only subtract,
    /// so with non-negative values any evading card makes the attack lose.
    /// </summary>
    private void Attack()
    {
        for (int i = 0; i < m_OppSkill.Count; i++)
        {
            if (m_OppSkill[i].HasSecondary(SecondaryType.Evade))
            {
                m_Remaining = 0;
            }
            else
            {
                m_Remaining -= m_OppSkill[i].Value;
                if (m_Remaining <= 0 && m_OppSkill[i].HasSecondary(SecondaryType.Counter))
                {
                    m_DamageDealt -= (int)m_OppSkill[i].Secondary.Value1;
                }
            }
        }

        if (m_Remaining > 0)
        {
            m_IWon = true;
        }

        // Damage is set only in this branch, so a win against opposing cards keeps damage at 0 or
        // below, and the undefended check then passes only for a card value at or under that.
        if (m_OppSkill.Count == 0)
        {
            m_Remaining = 0;
            m_DamageDealt = m_Skill.Value;
            m_IWon = true;
        }

        if (m_IWon)
        {
            CheckAttackSecondary(m_Skill, m_DamageDealt >= m_Skill.Value);
        }
    }

    /// <summary>
    /// Same as the best case: attacks against our block still include their Critical or Combo
    /// bonus.
    /// </summary>
    private void Defense()
    {

        for (int i = 0; i < m_OppSkill.Count; i++)
        {
            int value = m_OppSkill[i].Value + GetAddedSecondaryDamage(m_OppSkill[i]);
            m_Remaining -= value;
        }

        if (m_Remaining >= 0)
        {
            m_IWon = true;

            if (m_Skill.HasSecondary(SecondaryType.Counter))
            {
                m_DamageDealt = (int)m_Skill.Secondary.Value1;
                m_MySecondary.Trigger();
                m_MySecondary.AddWorth(m_Skill.Secondary.Value1);
            }
        }
        else
        {
            m_DamageDealt = m_Remaining * -1;
        }

        if (m_Skill.HasSecondary(SecondaryType.Reinforce))
        {
            m_MySecondary.Trigger();
            m_IWon = true;
        }

        if (m_OppSkill.Count == 0)
        {
            m_Remaining = m_Skill.Value;
        }
    }
}

/// <summary>
/// Records, for one secondary type, whether it fired and a running worth, starting untriggered at
/// 0.
/// </summary>
public class AiSecondaryPair
{
    public AiSecondaryPair(SecondaryType type)
    {
        Type = type;
        Worth = 0;
        Triggered = false;
    }

    public SecondaryType Type { get; private set; }
    public double Worth { get; private set; }
    public bool Triggered { get; private set; }

    public void AddWorth(double value) 
    {
        Worth += value;    
    }

    public void Trigger()
    {
        Triggered = true;
    }
}
