/*
 * One tutorial event loaded as data: an id, a count of text lines, flags, and hand and fx id
 * lists. Text is looked up by localisation keys built from the id and line index, optionally
 * prefixed with the current training session's discipline id. After loading, LinkHands and LinkFx
 * resolve those ids against shared lists. GetFighter chooses the speaker: for villain tutorials,
 * the opponent of the first story fight; otherwise, the current team's head coach once the
 * tutorial has reached fighter creation.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class Tutorial : IGameData
    {
        [SerializeField]
        protected string m_Id;

        [SerializeField]
        protected int m_TextCount;
        
        [SerializeField]
        protected bool m_IsVillain;

        [SerializeField]
        protected TutorialFxInfo m_FxInfo;

        [SerializeField]
        protected List<string> m_HandIds;

        [SerializeField]
        protected List<bool> m_DisciplineText;

        [SerializeField]
        protected float m_Delay;

        [SerializeField]
        protected bool m_PersistenceReset;

        public string               Id               { get { return m_Id;            } }
        public int                  TextCount        { get { return m_TextCount;     } }
        public bool                 IsVillain        { get { return m_IsVillain;     } }
        public TutorialFxInfo       FxInfo           { get { return m_FxInfo;        } }
        public List<TutorialHand>   Hands            { get; private set;             }
        public float                Delay            { get { return m_Delay;         } }
        public bool                 PersistenceReset { get { return m_PersistenceReset;  } }
        
        public string GetTextId(int index)
        {
            // Example: id "x" and index 2 give "x-2".
            return string.Format("{0}-{1}", m_Id, index);
        }

        public string GetText(int index, params object[] args)
        {
            // An index at or past m_TextCount returns null. m_DisciplineText needs an entry for
            // every index below it.
            if (index < m_TextCount)
            {
                // typeof(Tutorial) is used, so the prefix is "tutorial" even for subclasses.
                var pre = typeof(Tutorial).Name.ToLower();
                var mid = m_Id;
                if (m_DisciplineText[index])
                {
                    var discId = Singleton<TrainingInfo>.Instance.Session.Discipline.Id;
                    mid = discId + '-' + mid;
                }
                var suf = index;
                // Example: id "x", index 1, and the discipline flag set with discipline id "d"
                // give "tutorial-text-d-x-1".
                var id  = string.Format("{0}-text-{1}-{2}", pre, mid, suf);
                return Singleton<Localiser>.Instance.Localise(id, args);
            }
            return null;
        }

        public FighterInfo GetFighter()
        {
            // A villain tutorial always uses the first node of the first story map. Any other
            // tutorial yields the head coach only from the CreateFighter stage on, and only with a
            // current team; otherwise the result is null.
            if (m_IsVillain)
            {
                var fightNode = Singleton<Data>.Instance.Story.Maps[0].Nodes[0] as FightNode;
                return fightNode.Opponent;
            }
            else if (PrefabSingleton<TutorialManager>.Instance.GetStage() >= TutorialStage.CreateFighter)
            {
                var profile = GameState.Fighter;
                if (profile != null && profile.Team.CurrentTeam != null)
                {
                    return profile.Team.CurrentTeam.HeadCoach;
                }
            }
            return null;
        }
        
        public void LinkHands(List<TutorialHand> hands)
        {
            Hands = new List<TutorialHand>();
            for (var i = 0; i < m_HandIds.Count; i++)
            {
                // Ids with no matching hand are skipped, so Hands can be shorter than m_HandIds;
                // the order follows m_HandIds.
                var hand = hands.Find(h => h.Id == m_HandIds[i]);
                if (hand != null)
                {
                    Hands.Add(hand);
                }
            }
        }

        public void LinkFx(List<TutorialFx> allFx)
        {
            // Each cycle resolves its own ids, so FxInfo must be set.
            foreach (var fxCycle in FxInfo.Cycles)
            {
                fxCycle.LinkFx(allFx);
            }
        }
    }
}
