/*
 * Loads every PlebController under this object and starts them all with one shared random value
 * drawn between m_MinRand and m_MaxRand. A Task counts Load completions before Initialise and the
 * callback run. After that, each re-enable initialises them again with a new value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class PlebPairController : MonoBehaviour
    {
        [SerializeField]
        private double m_MinRand;

        [SerializeField]
        private double m_MaxRand;

        public bool Loaded { get; private set; }

        protected List<PlebController> m_Controllers;

        protected virtual void Awake()
        {
            m_Controllers = new List<PlebController>();
            m_Controllers.AddRange(transform.FindComponents<PlebController>());
        }

        private void OnEnable()
        {
            if (Loaded)
            {
                Initialise();
            }
        }

        public void Load(System.Action callback)
        {
            var task = new Task(m_Controllers.Count, () =>
            {
                Initialise();
                callback.AttemptInvoke();
            });

            for (var i = 0; i < m_Controllers.Count; i++)
            {
                m_Controllers[i].Load(task.Increment);
            }
        }

        protected virtual void Initialise()
        {
            Loaded = true;
            var rand = Utilities.GetRandom(m_MinRand, m_MaxRand);
            m_Controllers.ForEach(c => c.Initialise(rand));
        }
    }
}
