using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Map decoration item.
    /// </summary>
    public class MapDecorationItem : MonoBehaviour
    {
        private List<Image> m_Images;
        
        /// <summary>
        /// Gets the rect.
        /// </summary>
        /// <value>The rect.</value>
        public RectTransform Rect { get; private set; }

        /// <summary>
        /// Awakes this object.
        /// </summary>
        void Awake()
        {
            // Images are gathered once; any added later are not tinted.
            m_Images = transform.GetComponentsInChildren<Image>().ToList();
            Rect = transform.ToRect();
        }

        /// <summary>
        /// Applies the colour tint.
        /// </summary>
        /// <param name="colour">Colour.</param>
        public void ApplyColourTint(Color colour)
        {
            m_Images.ForEach(i => i.color = colour);
        }
    }
}
