/*
 * A reward node tile that shows its highlighted state by switching an ObjectToggler on the same
 * object.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class RewardNodeItem : MapNodeItem<RewardNode>
    {
        private ObjectToggler m_Toggler;

        protected override void Awaken()
        {
            base.Awaken();
            m_Toggler = GetComponent<ObjectToggler>();
        }

        public override void ToggleHighlighted(bool state)
        {
            m_Toggler.SetState(state);
        }
    }
}
