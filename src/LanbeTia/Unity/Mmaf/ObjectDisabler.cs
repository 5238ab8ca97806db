/*
 * Hides the renderers of objects tagged "Disable" while this object's position is inside their box
 * collider. Enabling collects the tagged objects and wraps each one's box collider in a
 * DisablerHolder; LateUpdate then tests the position against every holder. When a collected object
 * is destroyed, all renderers are restored and the list is rebuilt. Disabling or Clear also
 * restores every renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
   /// <summary>
   /// Disables objects when character is standing in front of them.
   /// </summary>
   public class ObjectDisabler : MonoBehaviour 
   {
      private List <GameObject>           m_Objects;
      private List <DisablerHolder>       m_Holders;

      void Awake()
      {
         m_Objects = new List<GameObject>();
         m_Holders = new List<DisablerHolder>();
      }

      public void OnEnable()
      {
         FindNewObjects();
      }

      public void OnDisable()
      {
         EnableObjects();
      }

      void FindNewObjects()
      {
         // Only searches when nothing is tracked, so enabling again reuses the existing lists.
         if (m_Objects.Count == 0)
         {
            m_Objects   = GameObject.FindGameObjectsWithTag("Disable").ToList();

            List <BoxCollider> colliders  = m_Objects.Extract(obj => obj.GetComponent <BoxCollider>());

            for (int i = 0; i < colliders.Count; i++)
            {
               m_Holders.Add(new DisablerHolder(colliders[i]));
            }
         }
      }

      void EnableObjects()
      {
         for (int i = 0; i < m_Holders.Count; i++)
         {
            m_Holders[i].ToggleRenderers(true);
         }
      }

      public void Clear()
      {
         // Renderers are restored before the holders are dropped; otherwise hidden objects would
         // stay invisible.
         EnableObjects();

         m_Objects   = new List <GameObject>();
         m_Holders   = new List<DisablerHolder>();

         enabled     = false;
      }

      /// <summary>
      /// True when no tracked object has been destroyed, using Unity's null check for destroyed
      /// objects; an empty list also gives true.
      /// </summary>
      bool CheckForEmpty()
      {
         for (int i = 0; i < m_Objects.Count; i++)
         {
            if (m_Objects[i] == null)
            {
               return false;
            }
         }

         return true;
      }

      // Update is called once per frame
      void LateUpdate () 
      {
         if (CheckForEmpty())
         {
            for (int i = 0; i < m_Holders.Count; i++)
            {
               m_Holders[i].CheckCollision(transform.position);
            }
         }
         else
         {
            // A destroyed object, for example after a scene change, triggers a full restore and a
            // fresh tag search in the same frame.
            EnableObjects();

            m_Objects   = new List<GameObject>();
            m_Holders   = new List<DisablerHolder>();

            FindNewObjects();
         }
      }
   }


   /// <summary>
   /// Links one box collider to every renderer under the collider's parent, including the
   /// collider's siblings, and shows or hides them together.
   /// </summary>
   public class DisablerHolder
   {
      private BoxCollider           m_Collider;
      private List<Renderer>        m_Renderers;

      public bool                   State
      {
         get;
         private set;
      }

      public DisablerHolder(BoxCollider collider)
      {
         m_Collider  = collider;

         if (m_Collider != null)
         {
            // With a null collider the renderer list stays null, and CheckCollision then does
            // nothing.
            m_Renderers = m_Collider.transform.parent.GetComponentsInChildren <Renderer>().ToList();
         }

         // Starts as true because the renderers are assumed visible when the holder is made.
         State       = true;
      }

      public void ToggleRenderers(bool state)
      {
         // Acts only on a change, so the per-frame calls from CheckCollision cost nothing while
         // the state holds.
         if (State != state)
         {
            State   = state;

            for (int i = 0; i < m_Renderers.Count; i++)
            {
               if (m_Renderers[i] != null)
               {
                  m_Renderers[i].enabled  = state;
               }
            }
         }
      }

      public void CheckCollision(Vector3 pos)
      {
         if (m_Collider != null)
         {
            // Uses the collider's world-space bounding box, so a rotated box covers more than its
            // own shape.
            if (m_Collider.bounds.Contains(pos))
            {
               ToggleRenderers(false);
            }
            else
            {
               ToggleRenderers(true);
            }
         }
      }
   }
}
