/*
 * Shows one bracket group of two contenders and the lines joining them. Awake takes the first two
 * contender items as top and bottom and finds the "Connection" lines. Initialise fills the
 * contenders from a TournamentGroup, marks the loser and highlights that slot's lines. SetChampion
 * reuses the bottom slot for a single champion and re-anchors the top slot to fit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class TournamentGroupItem : MonoBehaviour
{
   private List<TournamentContenderItem> m_Contenders;
   private TournamentContenderItem m_Bottom;
   private TournamentContenderItem m_Top;
   private LineCollection m_Lines;

   private static readonly List<int[]> LineCompleteIndexes = new List<int[]>()
   {
      new [] { 0, 2 },
      new [] { 1, 3 } 
   };

   private static readonly int[] LineCurrentIndexes = new []
   {
      4, 5
   };

   private void Awake()
   {
      m_Contenders = transform.FindComponents<TournamentContenderItem>();
      // Needs at least two contender children: index 0 is the top item and index 1 the bottom.
      m_Bottom = m_Contenders[1];
      m_Top = m_Contenders[0];
      m_Lines = transform.FindComponent<LineCollection>("Connection");
   }

   private void Start()
   {
      m_Contenders.ForEach(c => c.Clear());
   }

   public void Initialise( TournamentGroup group )
   {
      for ( int i = 0; i < m_Contenders.Count; i++ )
      {
         // Slots beyond the group's contender count are cleared.
         if ( i < group.Contenders.Count )
         {
            m_Contenders[i].Initialise( group.Contenders[i] );
         }
         else
         {
            m_Contenders[i].Clear();
         }
      }

      if ( group.HasWinner )
      {
         for ( int i = 0; i < m_Contenders.Count; i++ )
         {
            if ( m_Contenders[i].Contender != group.Winner )
            {
               continue;
            }

            // The other slot is the loser: with two slots, winner 0 gives 1 and winner 1 gives 0.
            var index = ( i + 1 ) % m_Contenders.Count;

            m_Contenders[index].SetAsLoser();

            HighlightCompleteLines( index );
         }
      }
      else
      {
         ResetLines();
      }
   }

   public void SetChampion( FighterProfile profile )
   {
      if ( profile != null )
      {
         m_Bottom.SetActive( true );
         m_Bottom.Initialise( profile );

         // With a champion, the top item is anchored at y 1, the top edge. Without one, it is
         // centred at 0.5 and the bottom item is hidden.
         AnchorPlayer( 1f );
      }
      else
      {
         m_Bottom.SetActive( false );

         AnchorPlayer( 0.5f );
      }
   }

   public void HighlightCurrentLines()
   {
      if ( m_Lines != null )
      {
         m_Lines.Highlight( LineCurrentIndexes );
      }
   }

   private void HighlightCompleteLines( int index )
   {
      if ( m_Lines != null )
      {
         m_Lines.Highlight( LineCompleteIndexes[index] );
      }
   }

   private void ResetLines()
   {
      if ( m_Lines != null )
      {
         m_Lines.ResetLines();
      }
   }

   private void AnchorPlayer( float y )
   {
      // Anchors and pivot share the same y so the item sits flush at that height, and a zero
      // anchoredPosition removes any leftover offset.
      RectTransform rt = m_Top.transform.GetRect<Transform>();
      rt.anchorMin = new Vector2( rt.anchorMin.x, y );
      rt.anchorMax = new Vector2( rt.anchorMax.x, y );
      rt.pivot = new Vector2( rt.pivot.x, y );
      rt.anchoredPosition = Vector2.zero;
   }
}
