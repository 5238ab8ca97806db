/*
 * Builds the scrolling story map and handles taps on its nodes. If the tutorial is unfinished,
 * Awake hands over to TutorialStoryHud; otherwise it caches the scroll content and its Background,
 * Lines and Nodes containers. Start sorts the parallax layers and reads the map sections, then
 * BeginScreen creates one MapHolder per section, loads its backgrounds, nodes and decorations,
 * scrolls to the player's current node and turns input back on. Scrolling drives the section tint
 * and the parallax layers. Selecting a node opens a reward, fight or gate dialog, and confirming
 * it updates story state and then refreshes the map or moves to an arena.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryHud : HudController
{
    [SerializeField] private Sprite m_LineImage;

    private RectTransform m_RectContent;
    private ScrollArea m_Scroller;
    private List<MapParallax> m_Parallax;

    private RectTransform m_RectNodes;
    private RectTransform m_RectLine;
    private RectTransform m_RectBg;
    private MapDecorationHolder m_Decorations;
    private GameObject m_BgClone;
    private Pool m_NodePools;

    private List<MapHolder> m_MapHolders;
    private List<MapSection> m_Sections;

    protected override string SubtitleKey
    {
        get { return GenericSubtitleKey; }
    }

    protected override void Awake()
    {
        // When CheckTutorial swaps in the tutorial component, returning before base.Awake leaves
        // this instance unset-up; it has already been passed to Destroy and the replacement does
        // its own setup.
        if (CheckTutorial())
        {
            return;
        }

        base.Awake();

        m_Scroller = GetComponentInChildren<ScrollArea>();
        m_Scroller.OnContentMoved += OnMapScrolled;
        m_RectContent = m_Scroller.Content;

        m_Parallax = m_Transform.FindComponents<MapParallax>("Parallax");

        m_RectBg = m_RectContent.FindRect("Background");
        m_RectLine = m_RectContent.FindRect("Lines");
        m_RectNodes = m_RectContent.FindRect("Nodes");
        m_Decorations = m_RectContent.GetComponent<MapDecorationHolder>();
        m_NodePools = m_Transform.FindComponent<Pool>("NodePools");

        m_BgClone = m_RectBg.FindGameObject("ImgClone");
    }

    protected override void Start()
    {
        base.Start();

        // Sorting by Index sets the parallax order once, after Awake has found every layer.
        m_Parallax.Sort((x, y) => x.Index.CompareTo(y.Index));
        // m_Sections must be set here, before BeginScreen, because LoadBackgrounds builds one
        // MapHolder per entry.
        m_Sections = Data.Instance.Story.Maps;

        if (GameState.User.Tutorial.Complete)
        {
            // quick failsafe in case player somehow didn't get all new nodes
            var nodes = Data.Instance.Story.GetIncompleteTutorialNodes();
            // Each incomplete tutorial node is marked complete with one star, and reward nodes
            // among them also grant their rewards, so the top bar is refreshed afterwards.
            nodes.ForEach(n => GameState.Fighter.Story.CompleteNode(n.Id));
            nodes.ForEach(n => GameState.Fighter.Story.SetNodeStars(n.Id, 1));

            // The lambda casts each node to RewardNode, so non-reward nodes come out as null and
            // are removed before any award.
            var rewardNodes = nodes.Extract(n => n as RewardNode);
            rewardNodes.RemoveAll(r => r == null);
            rewardNodes.ForEach(r => r.Reward.Award());

            m_TopBar.UpdateFields();
        }

        BeginScreen(callback: () => PrefabSingleton<Dialogger>.Instance.CloseDialog());
    }

    protected override void LeaveScreen()
    {
        ToEnvironment("GymEnvironment", TransitionDirection.Backward, () =>
        {
            ToScreen<GymHud>(transition: TransitionDirection.Forward);
        });
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // The count of 4 matches the four calls below that each receive task.Increment. The
        // completion action centres the current node: with a 1080 wide canvas and the node at x
        // 3000, the content scrolls to -3000 + 540 = -2460, and every holder's line is drawn up to
        // x 3000.
        Task task = new Task(4, () =>
        {
            float halfWidth = m_CanvasRect.rect.width * 0.5f;
            float pos = GetCurrentMapNode().Root.anchoredPosition.x;

            m_MapHolders.ForEach(m => m.ScrollLineToX(pos));
            m_Scroller.ScrollTo(-pos + halfWidth);

            MonoSingleton<ButtonManager>.Instance.ToggleInput();
            callback.AttemptInvoke();
        });

        // Input stays off while loading (enableInput false) and is toggled back in the completion
        // action. Order matters here: LoadBackgrounds creates m_MapHolders, which LoadNodes and
        // LoadDecorations then iterate.
        base.BeginScreen(false, task.Increment);
        LoadBackgrounds(task.Increment);
        LoadNodes(task.Increment);
        LoadDecorations(task.Increment);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        base.Transition(type, direction, callback);

        // have to destroy because they're in world space and positioned absolutely
        if (type == TransitionType.Exit)
        {
            // Only exit transitions destroy the holders; the next BeginScreen builds a fresh list
            // through LoadBackgrounds.
            m_MapHolders.ForEach(m => m.Destroy());
        }
    }

    protected virtual bool CheckTutorial()
    {
        if (!GameState.User.Tutorial.Complete)
        {
            // The same GameObject gains a TutorialStoryHud, and the line sprite is copied across
            // by hand because that component is added in code. Returning true tells Awake to stop.
            Destroy(this);

            var tutorial = gameObject.AddComponent<TutorialStoryHud>();
            tutorial.m_LineImage = m_LineImage;
            return true;
        }

        return false;
    }

    private void LoadBackgrounds(Action callback)
    {
        // Every section's holder reports through task.Increment, so callback is tied to all
        // m_Sections.Count background loads.
        Task task = new Task(m_Sections.Count, callback);

        float startX = 0;
        m_MapHolders = new List<MapHolder>();
        for (int i = 0; i < m_Sections.Count; ++i)
        {
            MapHolder holder = new MapHolder(m_Sections[i]);

            holder.SetParents(m_RectBg, m_RectLine, m_RectNodes, m_Parallax);
            holder.SetClones(m_LineImage, m_NodePools, m_Decorations);
            m_MapHolders.Add(holder);

            // startX accumulates: each holder lays out its backgrounds from the given x and
            // returns where the next section starts. After the loop it is the full map width, e.g.
            // sections of 2000 and 1500 give 3500.
            startX = holder.LoadBackgrounds(startX, task.Increment);
        }

        // update spawned parallax widths & other content to make sure they are all perfect widths
        UnityExtensions.WaitForFrame(this, () =>
        {
            m_Parallax.ForEach(p => p.SetWidth(startX));
            m_RectContent.SetWidth(startX);

            // The scroller is told about the resize after the content width changes, so its range
            // matches the total width.
            m_Scroller.OnContentResized();
            m_BgClone.SetActive(false);
        });
    }

    private void LoadNodes(Action callback)
    {
        Task task = new Task(m_MapHolders.Count, callback);
        m_MapHolders.ForEach(m =>
        {
            // Every holder's Selected event is routed to OnNodeSelected, which the tutorial
            // subclass overrides.
            m.Selected += OnNodeSelected;
            m.LoadNodes(task.Increment);
        });
    }

    private void LoadDecorations(Action callback)
    {
        Task task = new Task(m_MapHolders.Count, callback);
        m_MapHolders.ForEach(m => m.LoadDecorations(task.Increment));
    }

    private void AnimateLine(float from, float to, Action callback)
    {
        // Duration is distance over 250 units per second, so a tween from 0 to 500 lasts 2
        // seconds. Each step redraws every holder's line to the tweened x.
        float duration = Mathf.Abs(from - to) / 250f;
        var tween = this.Create<ValueTween>(duration, callback);
        tween.Initialise(from, to, x => m_MapHolders.ForEach(m => m.ScrollLineToX(x)));
    }

    private void RefreshMap()
    {
        float xPos = GetCurrentMapNode().Root.anchoredPosition.x;
        // Nodes of every holder are refreshed first, then the lines are redrawn to the current
        // node's x, which may have moved after a node was completed.
        m_MapHolders.ForEach(m => m.Nodes.ForEach(n => n.Refresh()));
        m_MapHolders.ForEach(m => m.ScrollLineToX(xPos));
    }

    // Story
    private MapHolder GetVisibleMapHolder()
    {
        // The scroller value is negated to get the content position in the same terms as each
        // holder's StartX.
        float contentPos = -m_Scroller.GetValue();

        for (int i = 0; i < m_MapHolders.Count; ++i)
        {
            // The first holder that starts past the position is one too far, so the one before it
            // is the visible one. With starts 0, 1000, 2000 and position 1500, the loop stops at
            // index 2 and returns index 1. The clamp covers a stop at index 0, and positions past
            // the last start fall through to the last holder.
            if (m_MapHolders[i].StartX > contentPos)
            {
                i = MathsExtensions.Clamp(i - 1, m_MapHolders);
                return m_MapHolders[i];
            }
        }

        return m_MapHolders.Last();
    }

    private ITile GetCurrentMapNode()
    {
        var current = GameState.Fighter.Story.GetCurrentNode<MapNode>();
        // The holder is matched by section first, and then the tile is found by node id within
        // that holder's nodes.
        var holderWithNode = m_MapHolders.Find(m => m.Section == current.ParentMap);
        return holderWithNode.Nodes.FindById(current.Id);
    }

    // Events
    public void OnMapScrolled(ScrollData scrollData)
    {
        // get how far the content has moved between this map and the next map, and apply it to background tint
        MapHolder map = GetVisibleMapHolder();

        // determine how much of the current lerp period has elapsed
        float t = (-scrollData.Absolute - map.StartX) / map.Width;
        // t is how far into the visible section the view is: a section starting at 1000 with width
        // 1000 and an absolute scroll of -1500 gives t = 0.5. Every holder gets the visible
        // section and t.
        m_MapHolders.ForEach(m => m.ApplyMapTint(map.Section, t));

        // parallax
        m_Parallax.ForEach(p => p.OnContentMoved(scrollData));
    }

    protected virtual void OnNodeSelected(ITile tile)
    {
        // Locked nodes only show the locked dialog, and unlocked tiles of any type other than the
        // three handled here do nothing.
        var node = tile.Data as MapNode;

        if (!node.IsLocked())
        {
            if (tile is FightNodeItem)
            {
                OnFightNodeSelected(tile as FightNodeItem);
            }
            else if (tile is RewardNodeItem)
            {
                OnRewardNodeSelected(tile as RewardNodeItem);
            }
            else if (tile is GateNodeItem)
            {
                OnGateNodeSelected(tile as GateNodeItem);
            }
        }
        else
        {
            var dialog = PrefabSingleton<Dialogger>.Instance.Locked();
            dialog.SetText("locked-mapnode");
        }
    }

    protected virtual void OnRewardNodeClaimed(RewardNodeItem nodeItem, Dialog dialog)
    {
        // The node is completed before RefreshMap so that the nodes and line are redrawn with the
        // new progress.
        GameState.Fighter.Story.CompleteNode(nodeItem.Item.Id);
        m_TopBar.UpdateFields();
        RefreshMap();

        dialog.Close();
    }

    private void OnRewardNodeSelected(RewardNodeItem nodeItem)
    {
        var dialog = PrefabSingleton<Dialogger>.Instance.Reward();
        dialog.Initialise(nodeItem.Item.Reward);
        // The claim runs only from the primary button; closing the dialog any other way leaves the
        // node incomplete.
        dialog.BtnPrimary += () => OnRewardNodeClaimed(nodeItem, dialog);
    }

    private void OnFightNodeSelected(FightNodeItem nodeItem)
    {
        var dialog = PrefabSingleton<Dialogger>.Instance.StoryFight();
        dialog.Initialise(nodeItem.Item);
        dialog.BtnPrimary += () =>
        {
            // Analytics is logged on confirm, but the fight starts only once the dialog has
            // closed, through the Closed handler added just before Close.
            Singleton<MMAFAnalytics>.Instance.StoryProgress(1, nodeItem.Id);

            dialog.Closed += () => OnStartFight(nodeItem.Item);
            dialog.Close();
        };
    }

    private void OnGateNodeSelected(GateNodeItem nodeItem)
    {
        // Requirements are checked before cost. A gate with any failed requirement lists their
        // summaries one per line and never reaches the cost check.
        var failedReqs = nodeItem.Item.GetFailedRequirements();
        if (failedReqs.Count == 0)
        {
            var cost = nodeItem.Item.Cost;
            if (cost.CanAfford())
            {
                var dialog = PrefabSingleton<Dialogger>.Instance.Confirm();
                dialog.SetText("story-gate-cost", cost.Price, cost.Type);
                dialog.BtnPrimary += () =>
                {
                    // The cost is spent only on confirmation, and then the node is completed and
                    // the top bar and map refreshed.
                    cost.Spend();
                    GameState.Fighter.Story.CompleteNode(nodeItem.Item.Id);

                    m_TopBar.UpdateFields();
                    RefreshMap();

                    dialog.Close();
                };
            }
            else
            {
                PrefabSingleton<Dialogger>.Instance.NotEnoughFunds(nodeItem.Item.Name, cost.Type, t => m_TopBar.ShowCurrencyDialog(t));
            }
        }
        else
        {
            string error = "You need to: " + failedReqs.Log(r => r.Requirement.Summary, "\n") + "\nfor this gate!";
            var dialog = PrefabSingleton<Dialogger>.Instance.Info();
            dialog.SetText(error);
        }
    }

    private void OnStartFight(FightNode node)
    {
        // Affordability is checked again here because this runs only after the fight dialog has
        // closed. The cost is spent before the arena loads.
        if (node.Cost.CanAfford())
        {
            node.Cost.Spend();
            m_TopBar.UpdateFields();

            if (node.IsTutorial)
            {
                // The stage derived from the node number is stored first, and TutorialFight reads
                // it back to choose its analytics event.
                GameState.User.Tutorial.SetPersistence(GetTutorialStage(node));
                TutorialFight(node);
            }
            else
            {
                StoryFight(node);
            }
        }
        else
        {
            PrefabSingleton<Dialogger>.Instance.NotEnoughFunds(node.Name, node.Cost.Type, t => m_TopBar.ShowCurrencyDialog(t));
        }
    }

    private void GoToArena(FightNode node, Action callback)
    {
        string envScene = Environments.Arena.Scene(node.Arena);
        PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(node.Arena);
        // Both the arena scene name and the ambiance size come from node.Arena.
        ToEnvironment(envScene, TransitionDirection.Forward, () => callback.AttemptInvoke());
    }

    private void StoryFight(FightNode node)
    {
        Singleton<CombatInfo>.Instance.StartStoryGame(node);
        // Regular story fights open the combat overview once the arena is reached, unlike tutorial
        // fights.
        GoToArena(node, () => ToScreen<CombatOverviewHud>(transition: TransitionDirection.Forward));
    }

    private void TutorialFight(FightNode node)
    {
        var tutStage = GameState.User.Tutorial.GetPersistence();
        if (tutStage == TutorialStage.FightOne)
            Singleton<MMAFAnalytics>.Instance.Tutorial("mapNode:1");
        else if (tutStage == TutorialStage.FightTwo)
            Singleton<MMAFAnalytics>.Instance.Tutorial("mapNode:2");
        else if (tutStage == TutorialStage.FightThree)
            Singleton<MMAFAnalytics>.Instance.Tutorial("mapNode:3");

        // hax - make sure the combat dialog doesn't get closed when the arena loads as he's doing an intro
        Singleton<CombatInfo>.Instance.StartStoryGame(node);
        MonoSingleton<SceneManager>.Instance.CloseDialogOnLoad = false;

        // go straight to combat screen as we want to skip the overview
        GoToArena(node, () =>
        {
            // wait until the director has loaded the new scene so that he can see and target the fighters in the arena
            this.WaitUntil(() => Singleton<CombatInfo>.Instance.Director.IsLoaded, () => ToScreen<CombatHud>(false));
        });
    }

    private int GetTutorialStage(FightNode node)
    {
        // Node number 1 maps to FightOne, 2 to FightTwo, and any other number, including 0 or
        // anything above 3, to FightThree.
        switch (node.Number)
        {
            case 1: return (int)TutorialStage.FightOne;
            case 2: return (int)TutorialStage.FightTwo;
            default: return (int)TutorialStage.FightThree;
        }
    }

    private static void FindPool<T>(Transform parent, Dictionary<Type, ObjectPool> pools) where T : MapNode
    {
        // The pool is found at a child named after the type's Name followed by Pool and keyed by
        // that type; Dictionary.Add throws if the type is already registered.
        pools.Add(typeof(T), parent.FindComponent<ObjectPool>(typeof(T).Name + "Pool"));
    }
}
