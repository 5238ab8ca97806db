/*
 * A map node item for gate nodes whose highlighted state is shown by an ObjectToggler on the same
 * object, fetched once in Awaken.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class GateNodeItem : MapNodeItem<GateNode>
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
