/*
 * Shows one tournament round. It finds the group items under "Groups" and gives each the
 * TournamentRound group at the same index. Champion display goes through the first group only.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class TournamentRoundItem : MonoBehaviour
{
   private List<TournamentGroupItem> m_Groups;

   private void Awake()
   {
      m_Groups = transform.FindComponents<TournamentGroupItem>( "Groups" );
   }

   public void Initialise( TournamentRound round )
   {
      // Loops over the UI groups, so round.Groups needs at least as many entries as there are
      // group items.
      for ( int i = 0; i < m_Groups.Count; i++ )
      {
         m_Groups[i].Initialise( round.Groups[i] );
      }
   }

   public void HighlightCurrentLines()
   {
      for ( int i = 0; i < m_Groups.Count; i++ )
      {
         m_Groups[i].HighlightCurrentLines();
      }
   }

   public void SetChampion( FighterProfile profile )
   {
      m_Groups[0].SetChampion( profile );
   }

   public void DisableChampion()
   {
      m_Groups[0].SetChampion( null );
   }
}
