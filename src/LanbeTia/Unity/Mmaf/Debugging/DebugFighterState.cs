/*
 * Draws a debug panel that reads and edits the current user's currencies and the fighter's
 * experience, skills, health, stamina, training and story progress. DrawWindow lays the sections
 * out with GUILayout and skips each one whose state or data is null, so the helpers it calls can
 * use GameState.Fighter and the Data singleton without further checks. Buttons write straight into
 * GameState. Bulk unlocks also call Award on every reward they pass, and experience gains grant
 * level rewards through AddExp. The only state the window keeps between draws is m_SkillIndex, the
 * skill shown in the skill experience browser.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugFighterState : DebugWindow
    {
        public override string Title
        {
            get { return "Fighter"; }
        }

        /// <summary>
        /// Index into GameState.Fighter.Skills.States for the skill browser; it survives between
        /// draws and is moved only by the &lt;&lt; and &gt;&gt; buttons, which keep it between 0
        /// and Count - 1.
        /// </summary>
        private int m_SkillIndex;

        /// <summary>
        /// Shared width for the name column of the training and story rows, so their values line up
        /// at 250 pixels.
        /// </summary>
        private static readonly GUILayoutOption LabelWidth = GUILayout.Width(250.0f);

        protected override void DrawWindow()
        {
            // Hard and soft currency need only the user and energy needs only the fighter, so each
            // check stands alone and the row is still opened and closed when both are null.
            GUILayout.BeginHorizontal();
            {
                if (GameState.User != null)
                {
                    DrawCurrency(CurrencyType.Hard, GameState.User.Hard);
                    DrawCurrency(CurrencyType.Soft, GameState.User.Soft);
                }

                if (GameState.Fighter != null)
                {
                    DrawCurrency(CurrencyType.Energy, GameState.Fighter.Energy);
                }
            }
            GUILayout.EndHorizontal();

            // The helpers called below read GameState.Fighter without checking it again, so this
            // one guard covers them all.
            if (GameState.Fighter != null)
            {
                GUILayout.BeginHorizontal();
                {
                    DrawExpAndLevel();
                    DrawSkillExp();
                }
                GUILayout.EndHorizontal();

                DrawStateInfo();

                if (Singleton<Data>.Instance.Training != null)
                {
                    DrawTraining();
                }

                if (Singleton<Data>.Instance.Story != null)
                {
                    DrawStory();
                }
            }
        }

        private void DrawStateInfo()
        {
            FighterState state = GameState.Fighter.State;
            GUILayout.Label("Nickname: " + GameState.Fighter.Nickname.CurrentName);
            GUILayout.Label(string.Format("Health: Total {0}, Extra {1}.", state.TotalHealth, state.ExtraHealth));
            GUILayout.Label(string.Format("Stamina: Total {0}, Extra {1}.", state.TotalStamina, state.ExtraStamina));
        }

        private static void DrawTraining()
        {
            TrainingState training = GameState.Fighter.Training;

            List<Discipline> disciplines = training.GetUnlockedDisciplines();
            // The TextField's return value is dropped, so it shows the discipline in a fixed-width
            // box but typed edits are lost on the next draw.
            disciplines.ForEach(d =>
            {
                GUILayout.BeginHorizontal();
                GUILayout.TextField(d.ToString(), LabelWidth);
                GUILayout.Label(training.GetBelt(d).ToString());
                GUILayout.EndHorizontal();
            });

            if (GUILayout.Button("Unlock all Training"))
            {
                List<TrainingDiscipline> allDisciplines = Singleton<Data>.Instance.Training.Disciplines;
                allDisciplines.ForEach(d =>
                {
                    // Give the player the starting skills for the discipline
                    GameState.Fighter.Skills.AddSkills(Singleton<Data>.Instance.Skills.GetStarting(d.Type));

                    // Every node of every rank is visited: reward nodes are marked complete and
                    // their reward is awarded, and any other node is given one star instead.
                    d.Ranks.ForEach(r => r.Nodes.ForEach(n =>
                    {
                        TrainingReward node = n as TrainingReward;
                        if (node != null)
                        {
                            training.CompleteNode(n.Id);
                            node.Reward.Award();
                        }
                        else
                        {
                            training.SetStars(n.Id, 1);
                        }
                    }));
                });
            }

            if (GUILayout.Button("Unlock all Skills to Max"))
            {
                List<TrainingDiscipline> allDisciplines = Singleton<Data>.Instance.Training.Disciplines;
                allDisciplines.ForEach(d =>
                {
                    List<Skill> skills = Singleton<Data>.Instance.Skills.GetSkills(d.Type);
                    GameState.Fighter.Skills.AddSkills(skills);

                    skills.ForEach(s =>
                    {
                        // Iterate over the levels we can get to
                        for (int lvl = 0; lvl < 3; ++lvl)
                        {
                            // Each skill's use count is raised by the GetExpForLevel value for
                            // levels 0, 1 and 2, one after another.
                            int expNeeded = s.GetExpForLevel(lvl);
                            GameState.Fighter.Skills.IncreaseUseCount(s, expNeeded);
                        }
                    });
                });
            }
        }

        private static void DrawStory()
        {
            GUILayout.BeginHorizontal();
            GUILayout.TextField("Current node", LabelWidth);
            GUILayout.Label(GameState.Fighter.Story.Current);
            GUILayout.EndHorizontal();

            if (GUILayout.Button("Unlock all Story"))
            {
                // Every map in the story data is covered, not just the current one; each node is
                // completed before its reward is awarded, and nodes without a reward are only
                // completed.
                Singleton<Data>.Instance.Story.Maps.ForEach(m =>
                {
                    m.Nodes.ForEach(n =>
                    {
                        GameState.Fighter.Story.CompleteNode(n.Id);

                        RewardNode rewardNode = n as RewardNode;
                        if (rewardNode != null)
                        {
                            rewardNode.Reward.Award();
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Draws one currency column: the balance with thousands separators and two 64-pixel
        /// buttons that add to or burn from the same CurrencyState.
        /// </summary>
        private static void DrawCurrency(CurrencyType type, CurrencyState state)
        {
            GUILayout.BeginVertical();
            GUILayoutOption btnWidth  = GUILayout.Width(64.0f);
            GUILayoutOption btnHeight = GUILayout.Height(64.0f);

            GUILayout.Label(type + ": " + state.Current.ToString("N0"));
            
            GUILayout.BeginHorizontal();
            {
                // The step is a quarter of the balance rounded up, with Max(1) so an empty balance
                // can still grow; for example 10 gives ceil(2.5) = 3 and 0 gives 1.
                int amount = Mathf.CeilToInt(state.Current * 0.25f).Max(1);
                // RepeatButton reports true on each pass while held, and the step is recomputed
                // from the new balance every pass, so holding Add grows the balance by about a
                // quarter each time.
                if (GUILayout.RepeatButton("Add", btnWidth, btnHeight))
                {
                    state.Add(amount);
                }
                if (GUILayout.RepeatButton("Burn", btnWidth, btnHeight))
                {
                    state.Use(amount);
                }

            }
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }

        private static void DrawExpAndLevel()
        {
            GUILayout.BeginVertical();
            GUILayoutOption btnWidth  = GUILayout.Width(64.0f);
            GUILayoutOption btnHeight = GUILayout.Height(64.0f);

            FighterState state = GameState.Fighter.State;
            // The target comes from the next level's entry; a null entry means there is no next
            // level, so the target shows 0 and the add buttons are hidden.
            FighterLevel nextLevelState = Singleton<Data>.Instance.Fighter.GetLevelInfo(state.Level + 1);

            int maxLevel = Singleton<Data>.Instance.Fighter.MaxLevel;
            int nextLvlXp = nextLevelState != null ? nextLevelState.Exp : 0;

            GUILayout.Label(string.Format("Exp: {0} / {1}", state.Exp.ToString("N0"), nextLvlXp.ToString("N0")));
            GUILayout.Label(string.Format("Level: {0} / {1}", state.Level.ToString("N0"), maxLevel.ToString("N0")));

            if (nextLevelState != null)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.RepeatButton("Add (Fast)", btnWidth, btnHeight))
                {
                    // Fast adds a fiftieth and slow a five-hundredth of the next level's exp,
                    // truncated by the int cast; a 10,000 exp level gives 200 and 20.
                    AddExp(state, (int) (nextLevelState.Exp / 50f));
                }
                if (GUILayout.RepeatButton("Add (Slow)", btnWidth, btnHeight))
                {
                    AddExp(state, (int)(nextLevelState.Exp / 500f));
                }
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Adds experience and then grants the rewards of every level reached and logs their types;
        /// the add must come first so GetPendingLevels sees the new total.
        /// </summary>
        private static void AddExp(FighterState state, int increment)
        {
            state.AddExp(increment);
            state.GetPendingLevels().ForEach(l =>
            {
                FighterLevel newLvl = Singleton<Data>.Instance.Fighter.GetLevelInfo(l);
                newLvl.Rewards.ForEach(r => r.Award());
                Debug.Log("Debug Levelled Up. Awarded: " + newLvl.Rewards.Stringify(r => r.Type.ToString()) + "\n");
            });
        }

        private void DrawSkillExp()
        {
            // The early return keeps states[m_SkillIndex] from being read on an empty list.
            List<SkillState> states = GameState.Fighter.Skills.States;
            if (states.Count == 0)
            {
                GUILayout.Label("No skill states to view");
                return;
            }

            GUILayoutOption btnHeight  = GUILayout.Height(64.0f);
            GUILayoutOption btnWidth   = GUILayout.Width(64.0f);

            GUILayout.BeginHorizontal();
            // The button is evaluated before the index check, so both arrows are always drawn; the
            // check only stops the index from moving past either end.
            if (GUILayout.Button("<<", btnWidth, btnHeight) && m_SkillIndex > 0)
            {
                m_SkillIndex--;
            }
            GUILayout.Label(states[m_SkillIndex].Id);
            if (GUILayout.Button(">>", btnWidth, btnHeight) && m_SkillIndex < states.Count - 1)
            {
                m_SkillIndex++;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginVertical();
            SkillState state = states[m_SkillIndex];
            Skill skill = Singleton<Data>.Instance.Skills.GetSkill(state.Id);

            // The level cap is fixed at 3 here, and the target shown is what GetExpForLevel gives
            // for the skill's current level.
            int maxLevel = 3;
            int nextLevelExp = skill.GetExpForLevel(state.Level);

            GUILayout.Label(string.Format("Exp: {0} / {1}", state.UseCount.ToString("N0"), nextLevelExp.ToString("N0")));
            GUILayout.Label(string.Format("Level: {0} / {1}", state.Level.ToString("N0"), maxLevel.ToString("N0")));

            if (state.Level < maxLevel)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.RepeatButton("Add (Fast)", btnWidth, btnHeight))
                {
                    // Fast adds a twentieth of the target and slow a five-thousandth; with a
                    // target of 2,000, slow gives (int)0.4 = 0, which AddSkillExp raises to 1.
                    AddSkillExp(skill, (int)(nextLevelExp / 20f));
                }
                if (GUILayout.RepeatButton("Add (Slow)", btnWidth, btnHeight))
                {
                    AddSkillExp(skill, (int)(nextLevelExp / 5000f));
                }
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Raises the skill's use count through the fighter's skill state, with Max(1) so every
        /// press adds something.
        /// </summary>
        private void AddSkillExp(Skill skill, int amount)
        {
            GameState.Fighter.Skills.IncreaseUseCount(skill, amount.Max(1));
        }
    }
}
