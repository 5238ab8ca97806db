/*
 * Simulates two ComputerAi instances fighting through the current match, spread over frames, and
 * writes a tab-separated report of how often each left-side skill was offered versus chosen. Entry
 * must run first: it builds the AIs and tracking lists, then starts the Begin coroutine. Begin
 * calls StartTurn once per turn, which refreshes skills, swaps offence and defence, and calls
 * RunBasic. RunBasic picks moves, resolves them through Cruncher and applies each result. The
 * skill lists accumulate across all turns until Print turns them into the report.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

public class SkillTests
{
    /// <summary>
    /// True only while the Begin coroutine is running.
    /// </summary>
    public bool Simulating { get; private set; }

    private Match m_Match = null;

    private ComputerAi m_LeftAi = null;
    private ComputerAi m_RightAi = null;

    protected TurnTracker m_LeftTurn = null;
    protected TurnTracker m_RightTurn = null;

    /// <summary>
    /// TurnCount is the 1-based turn in progress, so it equals TurnAmount once the last turn has
    /// run.
    /// </summary>
    public int TurnAmount;
    public int TurnCount;

    /// <summary>
    /// These lists keep every entry from every turn, duplicates included, so GetDetails can count
    /// occurrences per move id.
    /// </summary>
    private List<Skill> m_LeftChosen = null;
    private List<Skill> m_RightChosen = null;

    private List<Skill> m_LeftAvailable = null;
    private List<Skill> m_RightAvailable = null;

    public SkillTests()
    {
        this.Simulating = false;
    }

    public void Entry(MonoBehaviour parent, int turnAmount)
    {
        m_Match = CombatInfo.Instance.Match;

        m_LeftChosen = new List<Skill>();
        m_RightChosen = new List<Skill>();

        m_LeftAvailable = new List<Skill>();
        m_RightAvailable = new List<Skill>();

        m_LeftAi = Data.Instance.Combat.CreateComputerAi(m_Match.Difficulty, m_Match.Player, "ais3");
        m_RightAi = Data.Instance.Combat.CreateComputerAi(m_Match.Difficulty, m_Match.Opponent, "ais3");

        m_LeftAi.SetOpponent(m_RightAi);
        m_RightAi.SetOpponent(m_LeftAi);

        // The AIs start in opposite states and StartTurn flips them before each turn, so the left
        // AI is on offence in the first simulated turn.
        m_LeftAi.SetState(Category.Defence);
        m_RightAi.SetState(Category.Offence);

        m_Match.NextRound();

        parent.StartCoroutine(Begin(turnAmount));
    }

    private void Print()
    {
        string details = GetDetails();
        // File.WriteAllText replaces any previous report at this path.
        File.WriteAllText("C:/Users/Tester/Desktop/~Test.txt", details);
    }

    private string GetDetails()
    {
        Dictionary<Skill, Tuple<int, int>> dict = new Dictionary<Skill, Tuple<int, int>>();
        int totalAvailable = 0;
        int totalChosen = 0;

        for (int i = 0; i < m_LeftAi.Fighter.Deck.Skills.Count; i++)
        {
            string id = m_LeftAi.Fighter.Deck.Skills[i].Move.Id;

            // Counts are matched by Move.Id rather than by Skill instance, across all turns.
            int available = m_LeftAvailable.FindAll(obj => obj.Move.Id == id).Count;
            int chosen = m_LeftChosen.FindAll(obj => obj.Move.Id == id).Count;

            totalAvailable += available;
            totalChosen += chosen;

            // dict.Add throws if the same Skill object appears twice in the deck.
            dict.Add(m_LeftAi.Fighter.Deck.Skills[i], new Tuple<int, int>(available, chosen));
        }

        string details = "Id\tCategory\tAvailable : " + totalAvailable + "\tChosen : " + totalChosen + "\tPercentage\tDiscipline\n";

        foreach (Skill skill in dict.Keys)
        {
            double percentage = 0;
            if (dict[skill].A > 0)
            {
                // Percentage of offers that were chosen: 10 chosen out of 40 available gives 25.0.
                // A skill never offered stays at 0 rather than dividing by zero.
                percentage = ((double)dict[skill].B / (double)dict[skill].A) * 100;
            }

            details += skill.Move.Id + "\t" + skill.Move.Category + "\t" + dict[skill].A + "\t" + dict[skill].B + "\t" + percentage.ToString("N1") + "\t" + skill.Move.Discipline + "\n";
        }

        return details;
    }

    private IEnumerator Begin(int turnAmount)
    {
        this.Simulating = true;

        // Both fighters regain 5 stamina before the turn trackers below capture their Stamina
        // values.
        m_Match.Opponent.RegainStamina(5);
        m_Match.Player.RegainStamina(5);

        this.TurnCount = 0;
        this.TurnAmount = turnAmount;

        m_LeftTurn = new TurnTracker(m_Match.Player.Stamina, m_LeftAi.State);
        m_RightTurn = new TurnTracker(m_Match.Opponent.Stamina, m_RightAi.State);

        for (int i = 0; i < this.TurnAmount; i++)
        {
            this.TurnCount = i + 1;

            StartTurn();

            // Yields one frame after the turns where i is 0, 9, 18 and so on, so a 20-turn run
            // spans three frames.
            if (i % 9 == 0)
            {
                yield return null;
            }
        }

        Debug.Log("Done");
        Print();

        this.Simulating = false;
    }

    private void StartTurn()
    {
        List<Skill> leftSkills = m_LeftAi.GetSkills(false);
        List<Skill> rightSkills = m_RightAi.GetSkills(false);

        // Weaknesses are applied from the opponents' effects before ClearTurnBasedEffects runs
        // below, so they still see the previous turn's effects.
        m_LeftAi.ApplyWeakness(leftSkills, m_Match.Opponent.ActiveEffects);
        m_RightAi.ApplyWeakness(rightSkills, m_Match.Player.ActiveEffects);

        m_LeftAvailable.AddRange(new List<Skill>(leftSkills));
        m_RightAvailable.AddRange(new List<Skill>(rightSkills));

        m_LeftAi.SetSkills(leftSkills);
        m_RightAi.SetSkills(rightSkills);

        if (m_RightAi.State == Category.Offence)
        {
            m_RightAi.SetState(Category.Defence);
            m_LeftAi.SetState(Category.Offence);
        }
        else
        {
            m_RightAi.SetState(Category.Offence);
            m_LeftAi.SetState(Category.Defence);
        }

        m_Match.Player.ActiveEffects.ClearTurnBasedEffects();
        m_Match.Opponent.ActiveEffects.ClearTurnBasedEffects();

        RunBasic(1);
    }

    private void RunBasic(int times)
    {
        for (int i = 0; i < times; i++)
        {

            /* * * * * * * * * * * * *
             * START: Simulation
             * * * * * * * * * * * * *
             */
            List<Skill> picked = new List<Skill>();

            // A skill is kept when the random draw is 3 or more. These picks become the left AI's
            // chosen moves before the right AI chooses. The left AI's own ChooseMoves result then
            // replaces them, and only that result is recorded.
            for (int j = 0; j < m_LeftAi.Skills.Count; j++)
            {
                if (Utilities.GetRandom(0, 11) >= 3)
                {
                    picked.Add(m_LeftAi.Skills[j]);
                }
            }

            m_LeftAi.SetChosen(picked);

            List<Skill> aiSkills = m_RightAi.ChooseMoves();

            m_RightAi.SetChosen(aiSkills);

            List<Skill> picked2 = m_LeftAi.ChooseMoves();

            m_LeftAi.SetChosen(picked2);

            m_LeftChosen.AddRange(new List<Skill>(picked2));
            m_RightChosen.AddRange(new List<Skill>(aiSkills));

            m_LeftTurn.SetSkills(picked2);
            m_RightTurn.SetSkills(aiSkills);

            // Cruncher is given both turn trackers and both effect sets before GetResults is read.
            Cruncher.Initialise(m_LeftTurn, m_RightTurn, m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);

            List<CruncherResult> results = Cruncher.GetResults();

            m_Match.Stamp.CurrentRound.AddNewTurn();
            results.ForEach(m_Match.Stamp.CurrentRound.AddResultToTurn);

            for (int k = 0; k < results.Count; k++)
            {
                ApplyResult(results[k]);
            }

            /* * * * * * * * * * * * *
             * END: Simulation
             * * * * * * * * * * * * *
             */

            m_Match.Player.RegainStamina(m_Match.Player.GetStaminaGain());
            m_Match.Opponent.RegainStamina(m_Match.Opponent.GetStaminaGain());
        }
    }

    private void ApplyResult(CruncherResult result)
    {
        // Take away the appropriate amount of stamina.
        m_Match.Player.BurnStamina(result.PlayerStartSkill);
        // Stamina is burned for both sides before MoveImpact adds effects and counter damage.
        m_Match.Opponent.BurnStamina(result.OpponentStartSkill);

        // ...and finally apply the damage done.
        MoveImpact(result);
    }

    private void MoveImpact(CruncherResult result)
    {
        // Combine the left and right effects.
        m_Match.Player.ActiveEffects.Combine(result.PlayerEffects);
        m_Match.Opponent.ActiveEffects.Combine(result.OpponentEffects);

        // Check for counter damage.
        if (result.PlayerIsOffence)
        {
            // Only the side on offence is checked: DealDamage is called on that side's own fighter
            // with the Counter value from its own effects.
            if (result.PlayerEffects.Counter > 0)
            {
                m_Match.Player.DealDamage(result.PlayerEffects.Counter);
            }
        }
        else if (result.OpponentEffects.Counter > 0)
        {
            m_Match.Opponent.DealDamage(result.OpponentEffects.Counter);
        }
    }
}
