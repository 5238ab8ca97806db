/*
 * Pairs this bar with a child ProgressBar named Previous; Initialise gives both the same maximum
 * and fills both to the given experience.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class ExpBar : ProgressBar
    {
        ProgressBar m_Previous;

        protected override void Awake()
        {
            base.Awake();
            m_Previous = transform.FindComponent<ProgressBar>("Previous");
        }

        public void Initialise(int exp, int maxExp)
        {
            m_Previous.SetMax(maxExp);

            SetMax(maxExp);
            m_Previous.IncreaseTo(exp);
            IncreaseTo(exp);
        }
    }
}
