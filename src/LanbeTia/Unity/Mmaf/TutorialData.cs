/*
 * Asset holding all tutorial content. When Unity enables it, OnEnable builds lookup tables keyed
 * by TutorialArea (one standalone per area, and a list of onboardings per area). It also records
 * which event indices reset dialog persistence. Finally it links every tutorial's hand and fx ids
 * to the shared m_Hands and m_Fx lists. Hands get their fx first, so the tutorials share hand
 * objects that are already linked. Onboardings also land in the "everything" list through their
 * own list, separately from m_Standalones. The Find methods look items up by id in the loaded
 * lists.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class TutorialData : ScriptableObject
    {
        [SerializeField]
        private List<Tutorial> m_Events;

        [SerializeField]
        private List<Tutorial> m_SpecialEvents;
        
        [SerializeField]
        private List<TutorialOnboarding> m_OnboardingEvents;
        
        [SerializeField]
        private List<TutorialStandalone> m_Standalones;

        [SerializeField]
        private List<TutorialHand> m_Hands;

        [SerializeField]
        private List<TutorialFx> m_Fx;
                
        public List<Tutorial>                                   Events       { get { return m_Events.Clone();      } }
        public List<Tutorial>                                   SpecialEvents { get { return m_SpecialEvents.Clone(); } }
        public Dictionary<TutorialArea, List<TutorialOnboarding>>     Onboardings  { get; private set;                   }
        public Dictionary<TutorialArea, TutorialStandalone>           Standalones  { get; private set;                   }
        public List<TutorialHand>                               Hands        { get { return m_Hands.Clone();       } }
        public List<TutorialFx>                                 Fx           { get { return m_Fx.Clone();          } }
        public List<int> DialogResets { get; private set; }

        private void OnEnable()
        {
            // Recreated on every enable, so re-enabling does not pile up old entries. DialogResets
            // must exist before SetDialogResets appends to it.
            Standalones     = new Dictionary<TutorialArea, TutorialStandalone>();
            Onboardings     = new Dictionary<TutorialArea, List<TutorialOnboarding>>();
            DialogResets    = new List<int>();

            m_Standalones.Clone().ForEach(s => AddStandalone(s));
            m_OnboardingEvents.Clone().ForEach(o => AddOnboarding(o));

            // SetDialogResets appends, so calling it again adds duplicate indices.
            SetDialogResets();

            var everything = new List<Tutorial>();

            m_Events.ForEach(e => everything.Add(e));
            m_SpecialEvents.ForEach(e => everything.Add(e));
            m_OnboardingEvents.ForEach(e => everything.Add(e));
            m_Standalones.ForEach(e => everything.Add(e));
            
            // Hands are linked before tutorials so that the hands the tutorials pick up already
            // carry their fx.
            m_Hands.ForEach(h => h.LinkFx(m_Fx));

            everything.ForEach(t => t.LinkHands(m_Hands));
            everything.ForEach(t => t.LinkFx(m_Fx));
        }

        private void AddStandalone(TutorialStandalone standalone)
        {
            var area = standalone.Area;
            if (Standalones.ContainsKey(area))
            {
                // When several standalones share an area, the last one in m_Standalones wins.
                Standalones[area] = standalone;
            }
            else
            {
                Standalones.Add(area, standalone);
            }
        }

        private void AddOnboarding(TutorialOnboarding onboarding)
        {
            var area = onboarding.Area;
            if (Onboardings.ContainsKey(area))
            {
                // Onboardings for one area keep their order in m_OnboardingEvents.
                Onboardings[area].Add(onboarding);
            }
            else
            {
                Onboardings.Add(area, new List<TutorialOnboarding>() { onboarding });
            }
        }

        public void SetDialogResets()
        {
            // Records positions within the events list. Example: five events with PersistenceReset
            // set on the 2nd and 4th give [1, 3].
            var resetList = Events.FindAll(e => e.PersistenceReset);
            var indexList = resetList.Extract(e => Events.IndexOf(e));
            DialogResets.AddRange(indexList);
        }

        public TutorialHand FindHand(string id)
        {
            return m_Hands.FindById(id);
        }

        public TutorialFx FindFx(string id)
        {
            return m_Fx.FindById(id);
        }

        public Tutorial FindEvent(string id)
        {
            return m_Events.FindById(id);
        }

        public TutorialOnboarding FindOnboarding(string id)
        {
            return m_OnboardingEvents.FindById(id);
        }

        /// <summary>
        /// Takes onboardings whose NextArea equals area and groups their ids by their own Area.
        /// Example: a (Area A), b (Area A) and c (Area B), all with NextArea X, give {A: [a, b], B:
        /// [c]} for X. The dictionary is empty when none match.
        /// </summary>
        public Dictionary<TutorialArea, List<string>> FindOnboardingsToRemove(TutorialArea area)
        {
            var list = new Dictionary<TutorialArea, List<string>>();
            var allWithArea = m_OnboardingEvents.FindAll(o => o.NextArea == area);
            for (var i = 0; i < allWithArea.Count; i++)
            {
                if (!list.ContainsKey(allWithArea[i].Area))
                {
                    list.Add(allWithArea[i].Area, new List<string>() { allWithArea[i].Id });
                }
                else
                {
                    list[allWithArea[i].Area].Add(allWithArea[i].Id);
                }
            }
            return list;
        }
    }
}
