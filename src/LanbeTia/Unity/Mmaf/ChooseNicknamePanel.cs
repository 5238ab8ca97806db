/*
 * Keeps the fighter profile's current nickname in step with the choice shown on screen. Awake
 * picks a random starting nickname as the default. Initialise gives the profile ownership of every
 * starting nickname and adopts the profile's current one if it is in the list. Show fills the tile
 * panel and marks the chosen tile. Both Show and a tile selection go through OnNicknameUpdated,
 * which writes the choice back to the profile and the info panel.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class ChooseNicknamePanel : FighterCreationPanel
    {
        /// <summary>
        /// Holds the stock list of starting nicknames; the tiles are built from it, and Initialise
        /// looks profile ids up in it.
        /// </summary>
        private List<NicknameProduct> m_Nicknames;

        private NicknameProduct m_CurrentName;

        private CreationNicknameInfoPanel m_InfoPanel;

        private NicknameTilePanel m_Panel;

        protected override void Awake()
        {
            base.Awake();

            m_Nicknames = Singleton<Data>.Instance.Stock.StartingNicknames;

            m_Panel = m_Transform.GetComponentInChildren<NicknameTilePanel>();
            m_Panel.Selected += OnNicknameSelected;

            m_InfoPanel = GetComponentInChildren<CreationNicknameInfoPanel>();

            // Sets a default so m_CurrentName is not null even when Initialise finds no match in
            // the profile.
            m_CurrentName = m_Nicknames.GetRandom();
        }

        public override void Initialise(FighterProfile profile)
        {
            base.Initialise(profile);
            // Every starting nickname becomes owned by the profile, so any tile the player picks
            // is already an owned nickname.
            m_Nicknames.ForEach(n => profile.Nickname.OwnNickname(n.Id));

            string selectedId = profile.Nickname.CurrentId;
            NicknameProduct item = m_Nicknames.FindById(selectedId);

            // A profile id that is not in the starting list leaves the current choice as it was,
            // either the random default or an earlier pick.
            if (item != null) {
                m_CurrentName = item;
            }
        }

        public override void Show(TransitionDirection direction, Action callback)
        {
            // The caller's callback goes to a Task created with a count of 2, and both the base
            // transition and the tile population report to its Increment.
            Task task = new Task(2, callback);
            base.Show(direction, task.Increment);

            m_Panel.Populate(m_Nicknames, direction, task.Increment);
            // An empty list clears any highlights left from earlier use of the tile panel.
            m_Panel.SetHighlighted(new List<string>());
            m_Panel.SetSelected(m_CurrentName.Id);

            m_Fighter.CrossArms();

            // Writes the shown choice into the profile when the panel opens, so the profile
            // matches the screen even if the player picks nothing.
            OnNicknameUpdated();
        }

        private void OnNicknameSelected(NicknameTile tile)
        {
            m_CurrentName = tile.Item;
            m_Panel.SetSelected(m_CurrentName.Id);

            OnNicknameUpdated();
        }

        private void OnNicknameUpdated()
        {
            // The profile and the info text are updated together on each change.
            m_Profile.Nickname.SetCurrent(m_CurrentName);
            m_InfoPanel.Initialise(m_CurrentName);
        }
    }
}
