/*
 * TutorialFxInfo holds a tutorial's fx cycles; each cycle is a list of fx ids resolved into
 * TutorialFx objects. Cycles come either from loaded data, linked later through Tutorial.LinkFx,
 * or from Initialise. Initialise builds them from id lists and links them at once against the
 * global tutorial data's fx.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class TutorialFxInfo
    {
        [SerializeField]
        private List<TutorialFxCycle> m_FxCycles;

        public List<TutorialFxCycle> Cycles { get { return m_FxCycles; } }
        
        public void Initialise(List<List<string>> ids)
        {
            m_FxCycles = new List<TutorialFxCycle>();
            for (var i = 0; i < ids.Count; i++)
            {
                var cycle = new TutorialFxCycle();
                // Each inner id list becomes one cycle, in order.
                cycle.LinkFx(ids[i]);
                m_FxCycles.Add(cycle);
            }
        }
    }

    [System.Serializable]
    public class TutorialFxCycle
    {
        [SerializeField]
        private List<string> m_FxIds;

        public List<TutorialFx> Fx { get; private set; }

        public void LinkFx(List<TutorialFx> allFx)
        {
            Fx = new List<TutorialFx>();
            foreach (var id in m_FxIds)
            {
                // Unknown ids are skipped. For duplicate ids the first match is used, and Fx keeps
                // the order of m_FxIds.
                var fx = allFx.Find(f => f.Id == id);
                if (fx != null)
                {
                    Fx.Add(fx);
                }
            }
        }

        public void LinkFx(List<string> ids)
        {
            m_FxIds = ids;
            // Resolves against Singleton<Data>.Instance.Tutorial.Fx, so the tutorial data must be
            // loaded first.
            LinkFx(Singleton<Data>.Instance.Tutorial.Fx);
        }
    }
}
