/*
 * Builds and drives a horizontally scrolling story map. Each story section becomes a MapHolder,
 * which loads its backgrounds, lays out its nodes and decorations, and then receives friend
 * markers. BeginLoading chains these stages through Task counters, so each stage starts only after
 * the previous callbacks report in. Start must run first because it fills m_Sections, and
 * Initialise must supply the TopBar before Start or the reward handlers use it. Scrolling passes a
 * fraction through the visible section to every holder and parallax layer. Taps on nodes route by
 * tile type to versus events, reward claims or gate dialogs, and tutorial stage checks change
 * which hands, dialogs and buttons appear.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class StoryMapPanel : HudPanel
	{
		/// <summary>
		/// The same count is used for the random names and the random nodes, so each generated node
		/// can take the name at the same index.
		/// </summary>
		private const int RandomFriendCount = 20;

		[SerializeField] Sprite m_LineSolidImage = null;
		[SerializeField] Sprite m_LineFadedImage = null;

		private RectTransform m_RectContent = null;
		private ScrollArea m_Scroller = null;

		private List<MapParallax> m_Parallax = null;
		private RectTransform m_RectNodes = null;
		private RectTransform m_RectLine = null;
		private RectTransform m_RectBg = null;

		private MapDecorationHolder m_Decorations = null;

		private GameObject m_BgClone = null;

		private Pool m_NodePools = null;

		/// <summary>
		/// Each event starts with an empty handler, so it is never null even when nothing has
		/// subscribed.
		/// </summary>
		public event Action<ChallengeableUser> FightFriend = delegate { };
		public event Action<FighterProfile> ToFriendVersus = delegate { };
		public event Action<FightNode> ToStoryVersus = delegate { };
		public event Action ToCombatOverview = delegate { };

		/// <summary>
		/// Starts empty, so PopulateFriends and GetFriendOnNode still work when LoadFriendData
		/// skips fetching. After loading it holds the fake friends first and the real friends after
		/// them.
		/// </summary>
		private List<StoryFriendProfile> m_Friends = null;
		private List<MapHolder> m_MapHolders = null;
		private List<MapSection> m_Sections = null;

		private TopBar m_TopBar = null;

		protected override void Awake()
		{
			base.Awake();

			m_Scroller = GetComponentInChildren<ScrollArea>();
			m_Scroller.OnContentMoved += OnMapScrolled;

			m_RectContent = m_Scroller.Content;

			m_Parallax = m_Scroller.transform.FindComponents<MapParallax>("Parallax");
			m_RectBg = m_RectContent.FindRect("Background");
			m_RectLine = m_RectContent.FindRect("Lines");
			m_RectNodes = m_RectContent.FindRect("Nodes");

			m_Decorations = m_RectContent.GetComponent<MapDecorationHolder>();

			m_NodePools = m_Transform.FindComponent<Pool>("NodePools");
			m_BgClone = m_RectBg.FindGameObject("ImgClone");

			m_Friends = new List<StoryFriendProfile>();

			FriendPanel friends = GetComponentInChildren<FriendPanel>();
			// The friend panel is removed from m_SubPanels, so the base class's handling of that
			// list leaves it out.
			m_SubPanels.Remove(friends);
		}

		private void Start()
		{
			// Parallax layers are ordered by Index before this list is handed to every MapHolder
			// and walked in each ForEach below.
			m_Parallax.Sort((x, y) => x.Index.CompareTo(y.Index));
			m_Sections = Data.Instance.Story.Maps;

			// Once the tutorial is done, any tutorial nodes still open are closed off. All of them
			// are marked complete, the fight nodes among them get one star, and the top bar is
			// refreshed to show the change.
			if(TutorialManager.Instance.IsComplete())
			{
				List<MapNode> incompleteTutorialNodes = new List<MapNode>(Data.Instance.Story.GetIncompleteTutorialNodes());

				// Extract maps each node to a FightNode or null, and the nulls are then dropped,
				// which leaves only the fight nodes.
				List<FightNode> incompleteFightNodes = incompleteTutorialNodes.Extract(n => n as FightNode);
				incompleteFightNodes.RemoveAll(f => f == null);

				incompleteTutorialNodes.ForEach(n => GameState.Fighter.Story.CompleteNode(n.Id));
				incompleteFightNodes.ForEach(n => GameState.Fighter.Story.SetNodeStars(n.Id, 1));

				m_TopBar.UpdateFields();
			}
			else
			{
				// While the tutorial runs, the quests, train and deck buttons are hidden.
				List<GameObject> grayedOutButtons = new List<GameObject>
				{
					m_Transform.FindGameObject("BtnQuests"),
					m_Transform.FindGameObject("BtnTrain"),
					m_Transform.FindGameObject("BtnDeck")
				};

				grayedOutButtons.ForEach(t => t.SetActive(false));

                // The analytics label is "2" when the stage is CareerReward and "1" otherwise.
                bool completedFirstFight = TutorialManager.Instance.GetStage() == TutorialStage.CareerReward;
                Singleton<MMAFAnalytics>.Instance.Tutorial("mapLoaded:" + (completedFirstFight ? "2" : "1"), false);
            }
		}

		public void Initialise(TopBar topBar)
		{
			m_TopBar = topBar;
		}

		public void DestroyMapHolders()
		{
			m_MapHolders.ForEach(m => m.Destroy());
		}

		/// <summary>
		/// Shows the event dialog for the current tutorial stage. The hand pointers target the
		/// first and second node of the first MapHolder, so this must run after BeginLoading has
		/// built m_MapHolders.
		/// </summary>
		public void OnScreenBegun()
		{
			TutorialStage stage = TutorialManager.Instance.GetStage();

			if(stage == TutorialStage.TrainingReward)
			{
				TutorialDialog dialog = TutorialManager.Instance.Event();

				dialog.Closed += () => 
				{
					TutorialManager.Instance.SetHandsClosed(() =>
                    {
                        Singleton<MMAFAnalytics>.Instance.Tutorial("mapNode:1", false);   
                    }, true);

					string firstMapId = m_MapHolders[0].Nodes[0].Id;
					TutorialManager.Instance.Hand("hand12", null, firstMapId);
				};
			}
			else if(stage == TutorialStage.CareerFight)
			{
				TutorialDialog dialog = TutorialManager.Instance.Event();

				dialog.Closed += () =>
				{
					string secondMapId = m_MapHolders[0].Nodes[1].Id;
					TutorialManager.Instance.Hand("hand24", null, secondMapId);
				};
			}
			else if(stage == TutorialStage.CareerReward)
			{
				GetCurrentMapNode().ToggleSelected(false);

				TutorialManager.Instance.SetHandsClosed(() =>
                {
                    Singleton<MMAFAnalytics>.Instance.Tutorial("storeButton:complete", false);
                }, true);

				TutorialManager.Instance.Event();
            }
		}

		/// <summary>
		/// The order is fixed: backgrounds, then nodes and decorations, then friend data and friend
		/// markers, then the initial scroll, and finally the caller's callback. PopulateMaps needs
		/// the holders that LoadBackgrounds creates, and OnMapLoaded needs the nodes in place.
		/// </summary>
		public void BeginLoading(Action callback)
		{
			LoadBackgrounds(() =>
			{
				PopulateMaps();

				LoadFriendData(() =>
				{
					PopulateFriends();
					OnMapLoaded();

					callback.AttemptInvoke();
				});
			});
		}

		/// <summary>
		/// The narrative is marked complete before its dialog opens, so it plays only once. Input
		/// stays off until the dialog's initialise callback turns it back on. The champion offer
		/// waits for the dialog to close; without a new narrative it runs at once.
		/// </summary>
		public void DisplayNarrative()
		{
			MapNode node = GameState.Fighter.Story.GetCurrentNode<MapNode>();

			if(node.HasNarrative)
			{
				Narrative narrative = node.Narrative;

				if (!GameState.Fighter.Story.IsNarrativeComplete(narrative.Id))
				{
					GameState.Fighter.Story.CompleteNarrative(narrative.Id);

					PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

					NarrativeDialog dialog = CanvasSingleton<Dialogger>.Instance.Narrative();
					dialog.Initialise(narrative, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
					dialog.Closed += AttemptAddCurrentChampion;
				}
				else
				{
					AttemptAddCurrentChampion();
				}
			}
			else
			{
				AttemptAddCurrentChampion();
			}
		}

		private void LoadBackgrounds(Action callback)
		{
			// The task expects one increment per section, so the callback fires once every holder
			// has reported its backgrounds loaded.
			Task task = new Task(m_Sections.Count, callback);

			float totalWidth = 0.0f;

			m_MapHolders = new List<MapHolder>();

			for (int i = 0; i < m_Sections.Count; i++)
			{
				MapHolder holder = new MapHolder(m_Sections[i]);

				holder.SetParents(m_RectBg, m_RectLine, m_RectNodes, m_Parallax);
				holder.SetClones(m_LineSolidImage, m_LineFadedImage, m_NodePools, m_Decorations);

				m_MapHolders.Add(holder);

				// Each holder starts at the running width, and its return value becomes the new
				// running width, so the sections sit end to end. If each holder adds its own
				// width, widths of 2000 and 1500 give start positions 0 and 2000 and a total of
				// 3500.
				totalWidth = holder.LoadBackgrounds(totalWidth, task.Increment);
			}

			// The lambda reads totalWidth after the loop has finished, so the parallax layers and
			// the content get the full width. The scroller is then told that its content size
			// changed.
			this.WaitForFrame(() => 
			{
				m_Parallax.ForEach(p => p.SetWidth(totalWidth));
				m_RectContent.SetWidth(totalWidth);

				m_Scroller.OnContentResized();

				m_BgClone.SetActive(false);
			});
		}

		private void PopulateMaps()
		{
			// All holders get their nodes in this first pass. Decorations follow in a second pass,
			// so every holder's nodes exist before any decoration is placed.
			m_MapHolders.ForEach(m =>
			{
				m.FriendSelected += OnFriendSelected;
				m.NodeSelected += OnNodeSelected;
				m.PopulateNodes();
			});

			m_MapHolders.ForEach(m =>
			{
				m.PopulateDecorations();
			});
		}

		private void LoadFriendData(Action callback)
		{
			// Friends are fetched only when the player is logged in and the tutorial is complete.
			// Otherwise the callback runs straight away and m_Friends keeps its current contents.
			if(GameState.User.Network.LoggedIn && TutorialManager.Instance.IsComplete())
			{
				List<string> realFriendIds		= GameState.User.Friends.Get(FriendList.Friend);
				List<StoryFriendProfile> fakeFriends		= new List<StoryFriendProfile>();
				List<StoryFriendProfile> friends			= new List<StoryFriendProfile>();

				// Expects one increment per real friend plus one for the random-names request.
				// Success and failure callbacks both increment, so the final callback still fires
				// when requests fail.
				Task task = new Task(realFriendIds.Count + 1, () =>
				{
					m_Friends = fakeFriends.Clone();
					m_Friends.AddRange(friends);

					callback.AttemptInvoke();
				});

				for(int i = 0; i < realFriendIds.Count; i++)
				{
					// id is declared inside the loop body, so each failure callback logs its own
					// friend's id rather than a shared loop value.
					string id = realFriendIds[i];

					MonoSingleton<Kimura>.Instance.GetUserStory(id, friend =>
					{
						friends.Add(friend);
						task.Increment();
					},
					() =>
					{
						Debug.LogWarning("Failed on: " + id);
						task.Increment();
					});
				}

				MonoSingleton<Kimura>.Instance.GetRandomNames(RandomFriendCount, names =>
				{
					List<MapNode> nodes = Data.Instance.Story.GetRandomNodes(RandomFriendCount);

					for(int i = 0; i < nodes.Count; i++)
					{
						// progress is the node's index divided by the story's Amount. The level is
						// 50 × (progress ± up to 0.05), clamped to 5–50. Index 40 of 100 gives 50
						// × 0.35–0.45, which truncates to 17–22. Index 2 of 100 always clamps to
						// 5.
						float progress = ((float)Data.Instance.Story.GetNodeIndex(nodes[i]) / (float)Data.Instance.Story.Amount);
						int level = (int)Mathf.Clamp((50 * (progress + Utilities.GetRandom(-0.05f, 0.05f))), 5, 50);

						FighterProfile fighter = CombatInfo.CreateQuickFighter(names[i], level);
						// Moves the generated fighter's story position to this node, which places
						// the fake friend there on the map.
						fighter.Story.BobbleStoryState(nodes[i].Id);

						StoryFriendProfile friend = new StoryFriendProfile();
						friend.MakeRandom(fighter);

						fakeFriends.Add(friend);
					}

					task.Increment();
				},
				() =>
				{
					task.Increment();
				});
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		private void PopulateFriends()
		{
			// Invalid profiles are removed first, and then every holder is given the full
			// remaining list.
			m_Friends.RemoveAll(f => !f.IsValid());

			for(int i = 0; i < m_MapHolders.Count; i++)
			{
				m_MapHolders[i].PopulateFriends(m_Friends);
			}
		}

		private void OnMapLoaded()
		{
			// A default ScrollData updates the holders and the parallax layers before the user has
			// scrolled at all.
			OnMapScrolled(new ScrollData());

			// Scrolls so that the current node lies half a panel width from the left edge, which
			// centres it. A node at x 3000 in a 1000-wide panel scrolls to 2500. The lines of
			// every holder are then drawn up to that node's x.
			float padding = m_Transform.rect.width * 0.5f;
			float xPos = GetCurrentMapNode().Root.anchoredPosition.x;

			m_Scroller.ScrollTo(xPos - padding, false);

			for(int i = 0; i < m_MapHolders.Count; i++)
			{
				m_MapHolders[i].ScrollLineToX(xPos);
			}
		}

		private void AttemptAddCurrentChampion()
		{
			// The champion offer needs a logged-in player, no open dialog, a win in the last fight
			// and a current node that is a FightNode.
			FightNode node = (CombatInfo.Instance.CurrentNode as FightNode);

			if(GameState.User.Network.LoggedIn && !CanvasSingleton<Dialogger>.Instance.HasDialog)
			{
				if(!CombatInfo.Instance.JustWon || node == null)
					return;

				List<string> npcNames	= GameState.User.Friends.Get(FriendList.Npc);
				// Collects the display names of the current NPC friends. The offer goes ahead only
				// if the opponent is a champion whose id is not on the NPC list and whose name
				// matches none of those names.
				List<string> names		= npcNames.Extract(n => Data.Instance.Fighter.GetInfo(n).Name);
				List<string> dupeNames	= names.FindAll(n => n == node.Opponent.Name);
				bool isUniqueName		= dupeNames.Count == 0;
				bool shouldAdd			= node.IsChampion && !npcNames.Contains(node.Opponent.Id) && isUniqueName;

				if(shouldAdd)
				{
					Singleton<MMAFAnalytics>.Instance.NpcFriend("received", node.Opponent.Id);

					DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
					dialog.SetTitle("npc-friend-" + node.Opponent.Id);
					dialog.SetText("npc-friend-" + node.Opponent.Id);

					// Accepting logs analytics, adds the opponent's id to the NPC list and closes
					// the dialog. No other button is handled here.
					dialog.BtnPrimary += () =>
					{
						Singleton<MMAFAnalytics>.Instance.NpcFriend("accepted", node.Opponent.Id);

						GameState.User.Friends.Add(FriendList.Npc, node.Opponent.Id, true);

						dialog.Close();
					};
				}
			}
		}

		/// <summary>
		/// Refreshes every node, redraws the lines up to the current node, and then runs the
		/// narrative step, which can lead on to the champion offer.
		/// </summary>
		private void RefreshMap()
		{
			float xPos = GetCurrentMapNode().Root.anchoredPosition.x;

			m_MapHolders.ForEach(m => m.Nodes.ForEach(n => n.Refresh()));
			m_MapHolders.ForEach(m => m.ScrollLineToX(xPos));

			DisplayNarrative();
		}

		/// <summary>
		/// Returns the holder whose range contains the scroll position: the first holder starting
		/// past the scroll, stepped back by one. With starts 0, 2000 and 3500 and a scroll of 2500,
		/// i is 2 and holder 1 is returned. If no holder starts past the scroll, the last one is
		/// returned.
		/// </summary>
		private MapHolder GetVisibleMapHolder()
		{
			float currentScroll = m_Scroller.ScrollData.AbsoluteScroll;

			for(int i = 0; i < m_MapHolders.Count; i++)
			{
				if(m_MapHolders[i].StartX > currentScroll)
				{
					// The clamp against the list matters when i is 0, because i - 1 would
					// otherwise be -1.
					i = (i - 1).Clamp(m_MapHolders);
					return m_MapHolders[i];
				}
			}

			return m_MapHolders.Last();
		}

		/// <summary>
		/// Finds the current story node's holder by its parent section, and then finds the tile in
		/// that holder by id.
		/// </summary>
		private ITile GetCurrentMapNode()
		{
			MapNode node = GameState.Fighter.Story.GetCurrentNode<MapNode>();

			MapHolder holder = m_MapHolders.Find(m => m.Section == node.ParentMap);
			return holder.Nodes.FindById(node.Id);
		}

		private void OnMapScrolled(ScrollData scrollData)
		{
			MapHolder map = GetVisibleMapHolder();

			// t is the fraction through the visible section. A scroll of 2500 in a section that
			// starts at 2000 and is 1500 wide gives t = 1/3. Every holder receives the visible
			// section together with t.
			float t = (scrollData.AbsoluteScroll - map.StartX) / map.Width;

			m_MapHolders.ForEach(m => m.OnMapScrolled(map.Section, t));

			m_Parallax.ForEach(p => p.OnContentMoved(scrollData));
		}

		/// <summary>
		/// Profiles with Bobbles Story are logged as fake. The primary button is hidden, so only
		/// Close and Fight act.
		/// </summary>
		private void OnFriendSelected(StoryFriendProfile friend)
		{
			Singleton<MMAFAnalytics>.Instance.Button("friendMap:" + (friend.Bobbles == BobblesType.Story ? "fake" : "real"));

			DialogFriend dialog = CanvasSingleton<Dialogger>.Instance.Friend();
			dialog.ForceTitle(friend.Username);
			dialog.SetText("friend-selected", friend.Username);
			dialog.SetBtnPrimaryText("friend-selected-remove");
			dialog.SetBtnFightText("friend-selected-fight");

			dialog.BtnClose += () => 
			{
				dialog.Close();
			};

			dialog.ToggleBtnPrimary(false);

			dialog.BtnFight += () =>
			{
				// Bobbles None leads to one of two paths. An online friend raises FightFriend. An
				// offline friend's fighter is fetched and played as a Calculating bot, with input
				// off during the fetch. Input is turned back on here only on the failure path.
				if(friend.Bobbles == BobblesType.None)
				{
					if(friend.IsOnline)
					{
						dialog.Close();
						FightFriend.AttemptInvoke(friend);
					}
					else
					{
						Singleton<MMAFAnalytics>.Instance.NpcChallenged(friend.UserId);

						PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

						MonoSingleton<Kimura>.Instance.GetOfflineFighter(friend, user =>
						{
							CombatInfo.Instance.Opponent = user.Fighter;
							CombatInfo.Instance.StartOfflineBotGame(AiType.Calculating);

							// The match location is set to Friend only when the profile's user is
							// on the player's friend list.
							if(GameState.User.Friends.Contains(FriendList.Friend, friend.UserId))
							{
								CombatInfo.Instance.Match.SetLocation(GameLocation.Friend);
							}

							dialog.Close();
                            ToFriendVersus.AttemptInvoke(friend.Fighter);
						},
						() =>
						{
							dialog.Close();

							Dialog newDialog = CanvasSingleton<Dialogger>.Instance.Info();
							newDialog.SetText("story-friend-offline-fail", friend.Username);
							newDialog.SetBtnPrimaryText("story-friend-offline-fail");
							newDialog.ToggleBtnPrimary(true);

							PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
						});
					}
				}
				else
				{
					// Every other Bobbles value gets a waiting dialog. Coroutines on this panel
					// are stopped before the wait starts and again when the player cancels or
					// closes that dialog.
					this.StopAllCoroutines();

					dialog.Close();

					Dialog newDialog = CanvasSingleton<Dialogger>.Instance.InfoSpinner();
					newDialog.SetTitle("server-challenge");
					newDialog.SetText("server-sent-challenge-waiting");

					newDialog.SetBtnPrimaryText("server-sending-challenge-cancel");
					newDialog.BtnPrimary += () =>
					{
						this.StopAllCoroutines();
						newDialog.Close();
					};
					newDialog.BtnClose += () =>
					{
						this.StopAllCoroutines();
						newDialog.Close();
					};

					// After a random wait from Utilities.GetRandom(3, 11), a bot game starts
					// against the profile's fighter. It uses one of the four listed AI types and a
					// random arena.
					this.WaitFor(Utilities.GetRandom(3, 11), () => 
					{
						List<AiType> hardAis = new List<AiType>
						{
							AiType.EasyThoughtful,
							AiType.MediumThoughtful,
							AiType.HardThoughtful,
							AiType.Calculating
						};

						CombatInfo.Instance.Opponent = friend.Fighter;
						CombatInfo.Instance.StartOfflineBotGame(hardAis.GetRandom());
						CombatInfo.Instance.ArenaType = Utilities.GetRandom<ArenaType>(default(ArenaType));

						newDialog.Close();
						ToFriendVersus.AttemptInvoke(friend.Fighter);
					});
				}
			};
		}

		/// <summary>
		/// Unlocked nodes are dispatched by tile type, and any other tile type does nothing. For a
		/// locked node, the locked dialog appears only when that node directly follows the current
		/// story node; the locked animation plays in every case.
		/// </summary>
		private void OnNodeSelected(IMapNodeItem tile)
		{
			MapNode node = tile.Data as MapNode;

            if(!node.IsLocked())
			{
				if(tile is FightNodeItem)
				{
					OnFightNodeSelected(tile as FightNodeItem);
				}
				else if(tile is RewardNodeItem)
				{
					OnRewardNodeSelected(tile as RewardNodeItem);
				}
				else if(tile is GateNodeItem)
				{
					OnGateNodeSelected(tile as GateNodeItem);
				}
			}
			else
			{
				MapNode storyNode = GameState.Fighter.Story.GetCurrentNode<MapNode>();

				if(storyNode.NextNodes.Contains(node))
				{
					Dialog dialog = CanvasSingleton<Dialogger>.Instance.Locked();
					dialog.SetText("locked-mapnode");
				}

				tile.PlayLockedAnimation();
			}
		}

		/// <summary>
		/// Refreshes the top bar, closes the reward dialog and rebuilds the map. In the
		/// CareerReward stage, it also deselects the current node and moves the tutorial on.
		/// </summary>
		private void OnRewardNodeClaimed(RewardNodeItem nodeItem, Dialog dialog)
		{
			m_TopBar.UpdateFields();

			dialog.Close();
			RefreshMap();

			if(TutorialManager.Instance.GetStage() == TutorialStage.CareerReward)
			{
				GetCurrentMapNode().ToggleSelected(false);

                Singleton<MMAFAnalytics>.Instance.Tutorial("mapChestOpen:1", false);

				TutorialManager.Instance.Event();

				m_TopBar.ToggleTutorialBtnBack(true);
			}
		}

		/// <summary>
		/// The node is completed when the reward dialog opens, before the reward is claimed, and
		/// already completed nodes do nothing. The stage moves from CareerFight to CareerReward,
		/// which OnRewardNodeClaimed and OnScreenBegun both check.
		/// </summary>
		private void OnRewardNodeSelected(RewardNodeItem nodeItem)
		{
			if(!nodeItem.Item.IsComplete())
			{
				GameState.Fighter.Story.CompleteNode(nodeItem.Item.Id);

				RewardDialog dialog = CanvasSingleton<Dialogger>.Instance.Reward();
				dialog.Initialise(nodeItem.Item.Reward);

				dialog.BtnPrimary += () => OnRewardNodeClaimed(nodeItem, dialog);

				if(TutorialManager.Instance.GetStage() == TutorialStage.CareerFight)
				{
					TutorialManager.Instance.SetStage(TutorialStage.CareerReward);
				}
			}
		}

		/// <summary>
		/// Completed gates do nothing. The primary button completes the gate, and skipping first
		/// tries to pay the gate's cost.
		/// </summary>
		private void OnGateNodeSelected(GateNodeItem nodeItem)
		{
			GateNode gate = nodeItem.Item;

			if(!gate.IsComplete())
			{
				GateOverviewDialog dialog = CanvasSingleton<Dialogger>.Instance.GateOverview();
				dialog.Initialise(nodeItem.Item);
				dialog.BtnPrimary += () => OnCompleteGateNode(gate, dialog);
				dialog.SkipGate += () => OnSkipGateNode(gate, dialog);
			}
		}

		private void OnFightNodeSelected(FightNodeItem nodeItem)
		{
			ToStoryVersus.AttemptInvoke(nodeItem.Item);
		}

		/// <summary>
		/// An affordable skip spends the cost, refreshes the top bar and then completes the gate
		/// the same way the primary button does. Otherwise a not-enough-funds dialog opens.
		/// </summary>
		private void OnSkipGateNode(GateNode node, Dialog oldDialog)
		{
			Cost cost = node.Cost;

			if(cost.CanAfford())
			{
				cost.Spend();
				m_TopBar.UpdateFields();
				OnCompleteGateNode(node, oldDialog);
            }
			else
			{
				CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(node.Name, cost.Type, m_TopBar);
			}
		}

		/// <summary>
		/// The gate is completed before the reward dialog opens, and the map is rebuilt when that
		/// dialog starts closing.
		/// </summary>
		private void OnCompleteGateNode(GateNode node, Dialog oldDialog)
		{
			oldDialog.Close();
			GameState.Fighter.Story.CompleteNode(node.Id);

			GateRewardDialog dialog = CanvasSingleton<Dialogger>.Instance.GateReward();
			dialog.Closing += RefreshMap;
		}

		/// <summary>
		/// Returns the first profile that is on this node with Bobbles None, or null when there is
		/// none.
		/// </summary>
		public StoryFriendProfile GetFriendOnNode(FightNode node)
		{
			return m_Friends.Find(f => f.Fighter.Story.Current == node.Id && f.Bobbles == BobblesType.None);
		}
	}
}
