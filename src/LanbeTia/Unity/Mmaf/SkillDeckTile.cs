using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Component representing a skill tile in the deck.
    /// </summary>
    public class SkillDeckTile : SkillTile
    {
        /// <summary>
        /// The deck stacks.
        /// </summary>
        private RectTransform m_RectStacks;
        /// <summary>
        /// The deck stacks.
        /// </summary>
        private System.Collections.Generic.List<RectTransform> m_Stacks;

        #region Callbacks

        public System.Action<SkillDeckTile> LongPress = delegate { };
        public System.Action<SkillDeckTile> Grabbed = delegate { };
        public System.Action<Interaction> Holding = delegate { };
        public System.Action<Interaction> Dropped = delegate { };

        #endregion

        protected bool m_IsEmpty;
        protected Deck m_Deck;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awake callback.
        /// </summary>
        protected override void Awaken()
        {
            base.Awaken();

            // Stack markers are looked up once; their order comes from the sort below, not from
            // the hierarchy.
            m_RectStacks = m_Transform.FindRect("Stacks");
            m_Stacks = m_RectStacks.FindComponents<RectTransform>();
            // Sorting by name fixes the marker order, so marker i always means the same copy count
            // whatever order the children were found in.
            m_Stacks.Sort(Comparisons.ByName<RectTransform>);
        }

        /// <summary>
        /// Set the skill data.
        /// </summary>
        /// <param name="data">The skill.</param>
        protected override void PopulateWith(Skill data)
        {
            base.PopulateWith(data);

            // Stacks may have been hidden by a caller while dragging; repopulating always shows
            // them again.
            ToggleStacks(true);
            var isLocked = data.IsLocked();
            // The stack count comes from the deck, so SetDeck must run before the tile is
            // populated.
            UpdateStacks(GetStackCount(data), isLocked);
            ToggleLocked(isLocked);

            // Any running animation is halted and the tile reset to its resting pose, so a reused
            // tile never keeps a previous card's motion.
            m_Animation.StopAnimations();
            m_Animation.Play("Stop");
        }

        /// <summary>
        /// Sets deck.
        /// </summary>
        public void SetDeck(Deck deck)
        {
            m_Deck = deck;
        }

        /// <summary>
        /// Plays the anim basic.
        /// </summary>
        public void PlayBasicAnimation()
        {
            // A running animation is not interrupted; repeated calls while one plays do nothing.
            if (!m_Animation.IsPlaying)
            {
                m_Animation.Play("Basic", () => m_Animation.Play("Stop"));
            }
        }

        /// <summary>
        /// Drops this instance.
        /// </summary>
        public void DropCard()
        {
            // The card is destroyed only after both the drop effect and the drop animation have
            // reported completion; the count of 2 must match the number of Increment callbacks
            // below.
            var task = new Task(2, DestroyCard);
            PlayFx(DeckCardFx.CloneDrop, task.Increment);
            m_Animation.Play("Drop", task.Increment);
            PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Drop);

            // The rotation runs alongside the drop and returns the root to no rotation over half a
            // second.
            var rotateTween = m_Root.Create<RotateTween>(0.5f, EaseType.CircOut);
            rotateTween.Initialise(Quaternion.identity, true);
        }

        /// <summary>
        /// Destroys the card.
        /// </summary>
        public void DestroyCard()
        {
            this.SetActive(false);
            Destroy(this.gameObject);
        }

        public void PlayFx(DeckCardFx type, System.Action callback = null)
        {
            PlayFxFromList("FxDeck" + type, callback);
        }

        public void StopFx(DeckCardFx type)
        {
            StopFxFromList("FxDeck" + type);
        }

        public void StopAllFxInside()
        {
            StopAllFx();
        }

        /// <summary>
        /// Toggles the stacks.
        /// </summary>
        /// <param name="state">If set to <c>true</c> show.</param>
        public void ToggleStacks(bool state)
        {
            m_RectStacks.SetActive(state);
        }

        /// <summary>
        /// Removes the stack.
        /// </summary>
        public void RemoveStack()
        {
            // The count is read from the deck and one is taken off for display only; the deck
            // itself is not changed here.
            var isLocked = Item.IsLocked();
            var count = GetStackCount(Item);
            --count;
            UpdateStacks(count, isLocked);
        }

        /// <summary>
        /// Gets the current stack count.
        /// </summary>
        /// <returns>The stack count.</returns>
        /// <param name="skill">Skill.</param>
        protected virtual int GetStackCount(Skill skill)
        {
            return m_Deck.GetSkillCount(skill.Id);
        }

        /// <summary>
        /// Updates the stacks.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="isLocked">If set to <c>true</c> is locked.</param>
        protected virtual void UpdateStacks(int count, bool isLocked)
        {
            for (int i = 0; i < m_Stacks.Count; i++)
            {
                // A single copy shows no markers; marker i appears only from i + 2 copies. For
                // example, 3 copies show markers 0 and 1, and 1 or 0 copies show none.
                m_Stacks[i].SetActive((i + 2) <= count);
            }
        }

        #region Callback Handlers

        /// <summary>
        /// Raised when the skill tile is swiped.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnSwipeBegin(Interaction eventData)
        {
            var direction = eventData.TotalDeltaPos.GetDirection();
            var matchesScroll = ScrollDirection.Horizontal.Matches(direction);

            // Only a mostly horizontal swipe on a filled, unlocked tile starts a grab; other
            // swipes fall through, presumably to the scrolling list.
            if (matchesScroll && !m_IsEmpty && !Item.IsLocked())
            {
                Grabbed.AttemptInvoke(this);
            }
        }

        /// <summary>
        /// Raised when the skill tile is swiped while held.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnSwipeHold(Interaction eventData)
        {
            Holding.AttemptInvoke(eventData);
        }

        /// <summary>
        /// Raised when the skill tile swipe ends.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnSwipeEnd(Interaction eventData)
        {
            Dropped.AttemptInvoke(eventData);
        }

        /// <summary>
        /// Raised when the skill tile button is being long pressed.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnLongPressBegin(Interaction eventData)
        {
            // The tile itself is passed so the listener knows which card was long pressed.
            LongPress.AttemptInvoke(this);
        }

        #endregion
    }
}
