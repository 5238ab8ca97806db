/*
 * Runs a connect-the-dots minigame on a 3 by 3 grid, where the player holds a press inside the
 * play area and sweeps through the dots in pattern order. Awake builds the dot grid once.
 * AssignParameters reads the session's patterns and shuffles them, and a short delay later
 * CreatePattern links, draws and marks the current pattern. While the press is held, Update
 * raycasts under the pointer and CheckNodeCollision advances, completes or fails the pattern. Both
 * outcomes wait, play an animation, and then PatternReset clears the board and builds the next
 * pattern in the cycle. Daily sessions generate a fresh random pattern instead and add a speed
 * bonus.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DotToDot : Minigame
    {
        /// <summary>
        /// Grid size shared by CreateGrid for the layout and by Generate for random daily patterns.
        /// </summary>
        const int Columns = 3;
        const int Rows = 3;
        /// <summary>
        /// Daily patterns have 10 steps on a 9-dot grid, so every generated pattern visits at least
        /// one dot twice.
        /// </summary>
        const int NodesInPattern = 10;
        const float TimePerNode = 0.4f;
        /// <summary>
        /// In a daily session the speed bonus is based on 5 times the session's score increment and
        /// is scaled down the longer the pattern takes.
        /// </summary>
        const int TimeMultiplier = 5;
        /// <summary>
        /// Seconds from the first touch to completion at which the daily bonus's ease input reaches
        /// zero.
        /// </summary>
        const float MaxTime = 4f;

        /// <summary>
        /// Patterns read from the session params, each a list of dot indices, kept in shuffled
        /// order; m_PatternIndex walks through them.
        /// </summary>
        List<List<int>> m_Patterns;
        /// <summary>
        /// The pattern in play, as dot indices in the order they must be touched; an index may
        /// appear more than once.
        /// </summary>
        List<int> m_Pattern;
        List<DotToDotNode> m_Nodes;
        RectTransform m_InputArea;
        GameObject m_Cloner;
        /// <summary>
        /// The last dot touched correctly; null until the first correct touch, which separates the
        /// unscored first dot from the scored ones.
        /// </summary>
        DotToDotNode m_PreviousNode;

        /// <summary>
        /// Position in m_Pattern of the next dot to touch; it equals the pattern length once the
        /// pattern is complete.
        /// </summary>
        int m_CurrentIndex;
        int m_PatternIndex;
        /// <summary>
        /// True while the press that entered the play area is still held; it is only set if input
        /// was allowed when the press entered.
        /// </summary>
        public bool m_HeldDown;
        /// <summary>
        /// Raised for the duration of CreatePattern, so a reentrant call returns without
        /// rebuilding.
        /// </summary>
        bool m_Reseting;
        /// <summary>
        /// Set by a failure and cleared when the next pattern is built, so a release during the
        /// failure delay does not re-enable input.
        /// </summary>
        bool m_Failed;
        /// <summary>
        /// Game time left when a daily pattern's first dot was touched, which CompletePattern uses
        /// to measure how long the pattern took.
        /// </summary>
        float m_TimeTracker;

        protected override void Awake()
        {
            base.Awake();

            m_Cloner = transform.FindGameObject("Clone");
            m_InputArea = transform.FindComponent<RectTransform>("Input");
            m_CurrentIndex = 0;
            m_Pattern = new List<int>();
            m_PreviousNode = null;
            m_HeldDown = false;
            m_Reseting = false;
            // The grid needs the clone template and the input area found above, so it must be
            // built after them.
            CreateGrid();
        }

        public override void EndMinigame()
        {
            base.EndMinigame();
            // Deactivates the input area, which is the parent of every dot, once the minigame
            // ends.
            m_InputArea.SetActive(false);
        }

        protected override void AssignParameters()
        {
            base.AssignParameters();
            m_Patterns = new List<List<int>>();

            // Collect patterns given through Manual Configuration.
            int count = m_Session.GetParamCount();
            // Param type 0 is skipped, and each later type holds one pattern whose values are read
            // in order as dot indices. For example, a param count of 3 yields two patterns, from
            // types 1 and 2.
            for (int paramType = 1; paramType < count; paramType++)
            {
                var pattern = new List<int>();
                int length = m_Session.GetParamCount(paramType);
                for (int j = 0; j < length; j++)
                {
                    // Append pattern.
                    pattern.Add(m_Session.GetIntParam(j, paramType));
                }
                m_Patterns.Add(pattern);
            }
            // The patterns are shuffled on each assignment, but m_PatternIndex is not reset here,
            // so the cycle continues from its current value.
            m_Patterns = m_Patterns.Shuffle();

            // Create layout.
            this.WaitFor(0.1f, ()=>
            {
                CreatePattern();
            });
        }

        protected override void Update()
        {
            base.Update();

            // Check for input.
            if (Pressable && m_Hud.GameTimer.IsEnabled && m_HeldDown)
            {
                // Every collider under the pointer is checked, so a single frame can test several
                // dots in turn.
                List<RaycastHit> hits = PrefabSingleton<ButtonManager>.Instance.RaycastAtCurrentMousePosition(true);
                for (int i = 0; i < hits.Count; i++)
                {
                    var node = hits[i].collider.GetComponent<DotToDotNode>();
                    if (node != null)
                    {
                        CheckNodeCollision(node);
                    }
                }
            }
        }

        /// <summary>
        /// Places the 9 dots at half-size steps of the input area, with x growing by column and y
        /// going down by row, and numbers them down each column first (index = column * Rows +
        /// row). With a 300 by 300 area the step is 150, so dot 5 (column 1, row 2) sits at (150,
        /// -300).
        /// </summary>
        void CreateGrid()
        {
            // Grid Setup.
            float sizeX = (m_InputArea.sizeDelta.x / 2);
            float sizeY = (m_InputArea.sizeDelta.y / 2);

            m_Nodes = new List<DotToDotNode>();
            var index = 0;
            for (int i = 0; i < Columns; i++)
            {
                for (int j = 0; j < Rows; j++)
                {
                    // Create note.
                    var node = m_Cloner.Clone<RectTransform>();
                    node.transform.SetParent(m_InputArea.FindChild("Nodes"));
                    node.transform.localScale = Vector3.one;

                    // Set Position.
                    float x = sizeX * i;
                    float y = -(sizeY * j);
                    var pos = new Vector3(x, y, 0);
                    node.anchoredPosition3D = pos;

                    // Set node index.
                    node.GetComponent<DotToDotNode>().SetIndex(index);

                    // Store for later use.
                    m_Nodes.Add(node.GetComponent<DotToDotNode>());
                    index++;
                }
            }
        }

        void CreatePattern()
        {
            // Prevent resetting from being called too many time in the scene.
            if (!m_Reseting)
            {
                m_Reseting = true;

                // If we're not doing a daily challenge, reuse patterns. Otherwise, generate new ones.
                if (!IsDaily)
                {
                    // Takes the pattern at m_PatternIndex, which UpdatePatternIndex advances after
                    // every result.
                    m_Pattern = m_Patterns[m_PatternIndex];
                }
                else
                {
                    // If it's a daily session, we'll always need to generate patterns.
                    m_Pattern = Generate(NodesInPattern);
                }

                ConnectNodes();

                // Draw lines afterwards for better performance.
                for (int i = 0; i < m_Nodes.Count; i++)
                {
                    // Lines are drawn only after ConnectNodes has linked every dot, so each dot
                    // draws against its final links.
                    m_Nodes[i].ConnectLines();
                }

                // Finally reset all symbols.
                ResetNodes();
                // UpdateGrid only colours dots once a previous dot exists, so after a reset it
                // leaves the grid as ResetNodes set it.
                UpdateGrid();

                // Allow pressing.
                m_Reseting = false;
                m_Failed = false;
                // If the player is still holding from the last attempt, input stays off until they
                // release; that release turns it back on because m_Failed is now false.
                if (m_Hud.GameTimer.IsEnabled && !m_HeldDown)
                {
                    Pressable = true;
                }
            }
        }

        /// <summary>
        /// Clears every dot's symbol and turns its hit box back on, then marks both ends of the
        /// pattern and dims the dots the pattern never uses.
        /// </summary>
        void ResetNodes()
        {
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                m_Nodes[i].SetSymbol(DotToDotNode.Symbol.None);
                m_Nodes[i].SetHitBox(true);

                // Display the first node in the pattern first node as active already.
                if (m_Nodes[i].Index == m_Pattern[0])
                {
                    // The first dot starts out complete because the pattern begins there; if the
                    // pattern starts and ends on the same dot, the else-if gives it only the First
                    // symbol.
                    m_Nodes[i].SetSymbol(DotToDotNode.Symbol.First);
                    m_Nodes[i].ChangeState(DotToDotNode.State.Complete, false);
                }
                else if (m_Nodes[i].Index == m_Pattern[m_Pattern.Count - 1])
                {
                    m_Nodes[i].SetSymbol(DotToDotNode.Symbol.Last);
                }

                // Turn off input from nodes that aren't used in the pattern
                if (!m_Pattern.Contains(m_Nodes[i].Index))
                {
                    m_Nodes[i].SetHitBox(false);
                    m_Nodes[i].SetAlpha(AlphaMin);
                }
            }
        }

        /// <summary>
        /// Links each pattern dot to the one after it, calling Link once per visit. For example,
        /// pattern [4, 0, 1] links dot 4 to dot 0 and dot 0 to dot 1.
        /// </summary>
        void ConnectNodes()
        {
            // Unlink all nodes first to reset.
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                // Old links are cleared first so that nothing from a previous pattern remains.
                m_Nodes[i].Unlink();
            }

            // Connect data.
            DotToDotNode current = null;
            for (int i = 0; i < m_Pattern.Count; i++)
            {
                if (current == null)
                {
                    // current is null only on the first step; after that it is carried forward as
                    // next.
                    current = m_Nodes.Find(obj => obj.Index == m_Pattern[i]);
                }

                if (i + 1 < m_Pattern.Count)
                {
                    // Start with i + 1, ignoring first node.
                    var next = m_Nodes.Find(obj => obj.Index == m_Pattern[i + 1]);
                    current.Link(next);
                    current = next;
                }
            }
        }

        /// <summary>
        /// Colours the progress: the last dot touched becomes Complete, and the dot at
        /// m_CurrentIndex becomes Next, or Last if it is the final entry. With a 3-dot pattern,
        /// index 1 marks the middle dot Next and index 2 marks the final dot Last. Nothing changes
        /// until a first dot has been touched.
        /// </summary>
        void UpdateGrid()
        {
            // Update Previous node and current node colours
            if (m_PreviousNode != null && m_CurrentIndex <= m_Pattern.Count)
            {
                m_PreviousNode.ChangeState(DotToDotNode.State.Complete, false);

                if (m_CurrentIndex >= m_Pattern.Count)
                {
                    // An index equal to the pattern length is logged and pulled back to the final
                    // entry, so the lookup below stays in range.
                    Debug.LogError("Pattern count is: " + m_Pattern.Count + " but Current index is: " + m_CurrentIndex);
                    m_CurrentIndex = m_Pattern.Count - 1;
                }

                var node = m_Nodes.Find(obj => obj.Index == m_Pattern[m_CurrentIndex]);
                if (node != null)
                {
                    // If we're the last node, set as completed.
                    if (m_CurrentIndex + 1 < m_Pattern.Count)
                    {
                        node.ChangeState(DotToDotNode.State.Next, false);
                    }
                    else
                    {
                        node.ChangeState(DotToDotNode.State.Last, false);
                    }
                }
            }
        }

        /// <summary>
        /// Either dims every dot to AlphaMin or restores full alpha; the dots are dimmed during
        /// result animations and restored on reset.
        /// </summary>
        void SetAlphas(bool full)
        {
            var alpha = full ? 1f : AlphaMin;
            foreach (var node in m_Nodes)
            {
                if (node != null)
                {
                    node.SetAlpha(alpha);
                }
            }
        }

        /// <summary>
        /// Handles one dot under a held press. For pattern [4, 0, 1], after touching 4 the index is
        /// 1. Touching 4 again compares against m_Pattern[0], matches, and does nothing, while
        /// touching 2 fails. Before any touch, a wrong first dot fails at once.
        /// </summary>
        void CheckNodeCollision(DotToDotNode node)
        {
            if (m_CurrentIndex < m_Pattern.Count)
            {
                // If it's the daily game, record the time left.
                if (IsDaily && m_CurrentIndex == 0)
                {
                    // Taken when the first dot is touched, so daily timing starts at that touch.
                    m_TimeTracker = m_Hud.GameTimer.GetTimeLeft();
                }

                // If touching the next node in the pattern, colour it.
                UpdateGrid();
                if (m_Pattern[m_CurrentIndex] == node.Index)
                {
                    // The first correct dot only plays a sound; each later dot strengthens the
                    // link from the previous dot and adds to the score.
                    if (m_PreviousNode != null)
                    {
                        PrefabSingleton<SFXManager>.Instance.CorrectSmall();
                        m_PreviousNode.IncreaseConnection();
                        IncreaseScore();
                    }
                    else
                    {
                        PrefabSingleton<SFXManager>.Instance.MinigameInteract();
                    }

                    // Store for next check and increment.
                    m_PreviousNode = node;
                    m_CurrentIndex++;

                    // If pattern length reached, end minigame.
                    if (m_CurrentIndex >= m_Pattern.Count)
                    {
                        // CompletePattern stops this component's coroutines before the delayed
                        // reset below is scheduled, so that reset is not affected.
                        CompletePattern();
                        this.WaitFor(0.5f, () =>
                        {
                            SetAlphas(false);
                            m_PlayerController.PlaySuccess(() =>
                            {
                                // After the success animation, the board is cleared and the next
                                // pattern in the cycle is built.
                                PatternReset();
                            });
                        });
                    }
                }
                else
                {
                    // if anything else is touched, fail and end minigame.
                    UpdateGrid();
                    // Checking one step back lets the dot just touched stay under the pointer
                    // without causing a fail.
                    var c = Mathf.Max(m_CurrentIndex - 1, 0);
                    if (m_Pattern[c] != node.Index)
                    {
                        // Input is switched off by FailedPattern, and the reset after the fail
                        // animation moves on to the next pattern instead of retrying this one.
                        FailedPattern();
                        this.WaitFor(0.5f, () =>
                        {
                            SetAlphas(false);
                            m_PlayerController.PlayFail(() =>
                            {
                                PatternReset();
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Clears the board, restores full alpha, optionally advances the pattern index, and builds
        /// the next pattern; every caller here uses the default, so each call advances.
        /// </summary>
        void PatternReset(bool updateIndex = true)
        {
            HardReset();
            SetAlphas(true);
            if (updateIndex)
            {
                UpdatePatternIndex();
            }
            CreatePattern();
        }

        /// <summary>
        /// Steps through m_Patterns and wraps around: with 3 patterns the index goes 0, 1, 2, 0. An
        /// empty list leaves it at 0.
        /// </summary>
        void UpdatePatternIndex()
        {
            if (m_PatternIndex < m_Patterns.Count - 1)
            {
                m_PatternIndex++;
            }
            else
            {
                m_PatternIndex = 0;
            }
        }

        /// <summary>
        /// Restarts the same pattern from its first dot without scoring or changing input, leaving
        /// links and lines in place.
        /// </summary>
        void SoftReset()
        {
            m_PreviousNode = null;
            m_CurrentIndex = 0;
            ResetNodes();
            UpdateGrid();
        }

        /// <summary>
        /// Clears progress and resets each dot's own state but leaves links alone. UpdateGrid does
        /// nothing here because the previous dot has just been cleared.
        /// </summary>
        void Reset()
        {
            m_PreviousNode = null;
            m_CurrentIndex = 0;
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                m_Nodes[i].Reset();
            }
            UpdateGrid();
        }

        /// <summary>
        /// Unlinks every dot and empties m_Pattern before Reset, so the following CreatePattern
        /// starts from a bare grid; the empty pattern is never indexed because Reset clears the
        /// previous dot first.
        /// </summary>
        void HardReset()
        {
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                m_Nodes[i].Unlink();
            }
            m_Pattern = new List<int>();
            Reset();
        }

        protected override void CompletePattern()
        {
            base.CompletePattern();

            // Worked example: with a score increment of 10 and 1 s from first touch to finish,
            // percent is 0.25, the ease receives 0.75, and the award is 50 times the eased value,
            // truncated to an int. At 4 s or more the ease receives 0.
            if (IsDaily)
            {
                // Get how long the user took to tap all nodes.
                var when = m_Hud.GameTimer.GetTimeLeft();
                var timeTaken = m_TimeTracker - when;

                // Divide by a maximum time.
                var percent = timeTaken / MaxTime;

                // Clamp between 0 and 1.
                var inverted = 1f - percent.Clamp();

                // Ease here to determine awarded points.
                inverted = Easing.Ease(EaseType.CubicOut, 0f, 1f, inverted);

                // Time multiplier.
                var awarded = m_Session.ScoreIncrement * TimeMultiplier;

                // Apply to result.
                var score = (int)(awarded * inverted);
                IncreaseScore(score, false);
            }

            PrefabSingleton<SFXManager>.Instance.CorrectPattern();
            IncreaseMultiplier();
            // Stops any coroutines still running on this component before the caller schedules its
            // delayed reset.
            StopAllCoroutines();
            PlayTextFeedback(MinigameSuccess.Success);

            // Colour all nodes used in pattern.
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                // Each grid dot is checked once, so a dot the pattern visits twice is coloured
                // only once.
                if (m_Pattern.Contains(m_Nodes[i].Index))
                {
                    m_Nodes[i].ChangeState(DotToDotNode.State.Complete, true);
                }
            }

            // Once completed, we need to display the end node as completed as well.
            var node = m_Nodes.Find(obj => obj.Index == m_Pattern.Last());
            // The dot holding the pattern's last entry also plays its success effect.
            if (node != null)
            {
                node.PlaySuccess();
            }
        }

        /// <summary>
        /// Plays failure feedback, lowers the multiplier by its own current value, blocks input,
        /// and marks the pattern's dots as failed.
        /// </summary>
        void FailedPattern()
        {
            PrefabSingleton<SFXManager>.Instance.IncorrectBig();
            DecreaseMultiplier(Multiplier);
            Pressable = false;
            m_Failed = true;
            StopAllCoroutines();
            PlayTextFeedback(MinigameSuccess.Fail);
            // ResetNodes runs first so the failed colouring is applied over fresh symbols and hit
            // boxes.
            ResetNodes();

            // Resetting script OnTriggerStay wasn't called.
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                if (m_Pattern.Contains(m_Nodes[i].Index))
                {
                    m_Nodes[i].ChangeState(DotToDotNode.State.Failed, true);
                }
            }
        }

        /// <summary>
        /// Builds a random walk of amount dots where each step moves to one of up to 8 neighbours,
        /// preferring dots not yet in the walk. Indices here run across each row first, while
        /// CreateGrid numbers down each column. Because the grid is square, the two layouts mirror
        /// each other across the diagonal, so neighbours here are still neighbours on screen.
        /// </summary>
        public List<int> Generate(int amount)
        {
            // Generate all nodes in a pattern.
            // Generate as rows by columns.
            var nodes = new GeneratedNode[Rows, Columns];
            var index = 0;
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    // Create nodes and store index.
                    nodes[i, j] = new GeneratedNode(index);
                    index++;
                }
            }

            // Link every node in grid to each other incase they're all linked.
            // Check for each possible linkage.
            for (int i = 0; i < Rows; i++)
            {
                // Each dot links to every dot touching it, diagonals included: a corner gets 3
                // links, an edge dot 5, and the centre 8.
                for (int j = 0; j < Columns; j++)
                {
                    // row above
                    if (i - 1 >= 0)
                    {
                        nodes[i, j].AddLink(nodes[i - 1, j]);
                        if (j - 1 >= 0)
                        {
                            nodes[i, j].AddLink(nodes[i - 1, j - 1]);
                        }
                        if (j + 1 < Columns)
                        {
                            nodes[i, j].AddLink(nodes[i - 1, j + 1]);
                        }
                    }

                    // row below
                    if (i + 1 < Rows)
                    {
                        nodes[i, j].AddLink(nodes[i + 1, j]);
                        if (j - 1 >= 0)
                        {
                            nodes[i, j].AddLink(nodes[i + 1, j - 1]);
                        }
                        if (j + 1 < Columns)
                        {
                            nodes[i, j].AddLink(nodes[i + 1, j + 1]);
                        }
                    }

                    // left column
                    if (j - 1 >= 0)
                    {
                        nodes[i, j].AddLink(nodes[i, j - 1]);
                    }

                    // right column
                    if (j + 1 < Columns)
                    {
                        nodes[i, j].AddLink(nodes[i, j + 1]);
                    }
                }
            }

            // Start Generating.
            var list = new List<int>();
            GeneratedNode current = null;

            for (int i = 0; i < amount; i++)
            {
                if (current == null)
                {
                    // Generate starting node.
                    var row = Utilities.GetRandom(0, Rows);
                    var column = Utilities.GetRandom(0, Columns);

                    // Store node.
                    current = nodes[row, column];
                    // The first step picks a random starting dot from the whole grid.
                    list.Add(current.Index);
                }
                else
                {
                    // Get links, clone.
                    var links = current.Linked.Clone();

                    // Remove any links already connected.
                    for (int j = 0; j < links.Count; j++)
                    {
                        if (list.Contains(links[j].Index))
                        {
                            // Stepping j back after RemoveAt keeps the next entry from being
                            // skipped.
                            links.RemoveAt(j);
                            j--;
                        }
                    }

                    // If no more non duplicates, try restart patterns.
                    if (links.Count == 0)
                    {
                        // When every neighbour is already in the walk, a revisit is allowed; a
                        // 10-step walk on 9 dots can only repeat a dot through this path.
                        links = current.Linked.Clone();
                    }

                    // Never follow up with your current position in pattern.
                    links.RemoveAll(n => n.Index == list.Last());

                    // Select Random Link
                    var link = links.GetRandom();
                    // The chosen step is recorded, and the neighbour then drops its link back to
                    // this dot, so a later fallback from the neighbour cannot pick this dot; this
                    // dot keeps its own link to the neighbour.
                    current.Connect(link);

                    // Remove link as being connected.
                    link.RemoveLink(current);

                    // Move to next node and store result.
                    current = link;
                    list.Add(current.Index);
                }
            }

            return list;
        }

        /// <summary>
        /// One dot in Generate's working graph: Linked starts as its grid neighbours and shrinks as
        /// steps arrive, and Connected lists the steps taken from it.
        /// </summary>
        class GeneratedNode
        {
            public int Index { get; private set; }
            public List<GeneratedNode> Linked { get; private set; }
            public List<GeneratedNode> Connected { get; private set; }

            public GeneratedNode(int index)
            {
                Index = index;
                Linked = new List<GeneratedNode>();
                Connected = new List<GeneratedNode>();
            }

            public void Connect(GeneratedNode node)
            {
                Connected.Add(node);
            }

            public void AddLink(GeneratedNode node)
            {
                Linked.Add(node);
            }

            public void RemoveLink(GeneratedNode node)
            {
                Linked.Remove(node);
            }
        }

        /// <summary>
        /// A press is tracked only while input is allowed, so a press that starts during a result
        /// animation never reaches Update's checks.
        /// </summary>
        public void OnBtnPlayAreaEnter(Interaction eventData)
        {
            if (Pressable)
            {
                m_HeldDown = true;
            }
        }

        public void OnBtnPlayAreaExit(Interaction eventData)
        {
            if (Pressable && m_HeldDown)
            {
                m_HeldDown = false;

                // Leaving before or after only the start node resets quietly; leaving after a
                // completed pattern does nothing; any other exit fails.
                if (m_CurrentIndex <= 1)
                {
                    SoftReset();
                }
                else if (m_CurrentIndex != m_Pattern.Count)
                {
                    FailedPattern();
                    this.WaitFor(0.5f, () =>
                    {
                        SetAlphas(false);
                        m_PlayerController.PlayFail(() =>
                        {
                            PatternReset();
                        });
                    });
                }
            }
            else if (m_Hud.GameTimer.IsEnabled && m_HeldDown)
            {
                // A press held through a failure or a rebuild ends here: input comes back only if
                // no failure is pending, and otherwise CreatePattern re-enables it.
                Pressable = !m_Failed;
                m_HeldDown = false;
            }
        }
    }
}
