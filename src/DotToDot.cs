/*
 * Runs a 3x3 dot-joining minigame: the player holds down in the input area and drags across nodes
 * in the order a pattern lists them. Patterns come from session parameters, are shuffled once, and
 * are then played in a cycle. CreatePattern links and marks the nodes for the current pattern.
 * While the pointer is held, Update raycasts under it each frame and passes hit nodes to
 * CheckNodeCollision, which advances, completes or fails the pattern. After a completion or
 * failure, a half-second wait and the player animation lead to PatternReset, which clears the
 * nodes and builds the next pattern; m_CurrentIndex and m_PreviousNode carry progress between all
 * of these.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DotToDot : Minigame
{
   /// <summary>
   /// Node used only by Generate. Linked holds the neighbours that can still be stepped to, and
   /// Connected holds those already stepped to from this node.
   /// </summary>
   private class GeneratedNode
   {
      public GeneratedNode( int index )
      {
         Index = index;
         Linked = new List<GeneratedNode>();
         Connected = new List<GeneratedNode>();
      }

      public int Index
      {
         get;
         private set;
      }

      public List<GeneratedNode> Linked
      {
         get;
         private set;
      }

      public List<GeneratedNode> Connected
      {
         get;
         private set;
      }

      public void Connect( GeneratedNode node )
      {
         Connected.Add( node );
      }

      public void AddLink( GeneratedNode node )
      {
         Linked.Add( node );
      }

      public void RemoveLink( GeneratedNode node )
      {
         Linked.Remove( node );
      }
   }

   /// <summary>
   /// The grid has 3 x 3 = 9 nodes, indexed 0 to 8 down each column first, so index = x * Rows + y.
   /// </summary>
   private const int Columns = 3;
   private const int Rows = 3;

   private List<List<int>> m_Patterns;
   private List<int> m_Pattern;
   private List<DotToDotNode> m_Nodes;
   private RectTransform m_InputArea;
   private GameObject m_Cloner;
   private DotToDotNode m_PreviousNode;
   private int m_CurrentIndex;
   private int m_PatternIndex;

   /// <summary>
   /// True while the pointer is held inside the play area; Update only raycasts while it is set.
   /// </summary>
   public bool m_HeldDown = false;
   /// <summary>
   /// Guards CreatePattern against running again while it is rebuilding.
   /// </summary>
   private bool m_Reseting = false;
   /// <summary>
   /// Set by FailedPattern. When the pointer leaves while input is off, this flag decides whether
   /// input is turned back on.
   /// </summary>
   private bool m_Failed = false;

   protected override void Awake()
   {
      base.Awake();

      m_Cloner = transform.FindGameObject( "Clone" );
      m_InputArea = transform.FindComponent<RectTransform>( "Input" );

      m_CurrentIndex = 0;
      m_Pattern = new List<int>();
      m_PreviousNode = null;

      m_HeldDown = false;
      m_Reseting = false;

      CreateGrid();
   }
   
   public override void EndMinigame()
   {
      base.EndMinigame();

      m_InputArea.SetActive( false );
   }

   protected override void AssignParameters()
   {
      base.AssignParameters();

      m_Patterns = new List<List<int>>();

      int amount = m_Session.GetParamCount( -1 );

      // The loop starts at i = 1, so parameter row 0 never becomes a pattern. Each later row
      // becomes one pattern of its int columns: with amount 4, rows 1, 2 and 3 give three
      // patterns.
      for ( int i = 1; i < amount; i++ )
      {
         var pattern = new List<int>();
         var colCount = m_Session.GetParamCount( i );

         for ( var j = 0; j < colCount; j++ )
         {
            pattern.Add( m_Session.GetIntParam( j, i ) );
         }

         m_Patterns.Add( pattern );
      }

      // Shuffled once per parameter assignment; patterns then cycle in this shuffled order.
      m_Patterns = m_Patterns.Shuffle();

      this.WaitFor( 0.1f, () =>
      {
         CreatePattern();
      } );
   }

   protected override void Update()
   {
      base.Update();

      // Raycasts only while input is enabled, the timer runs and the pointer is held. Every node
      // under the pointer is checked, so several hits in one frame are each passed on in turn.
      if ( m_CanPress && GameTimer.IsEnabled && m_HeldDown )
      {
         var results = ButtonManager.Instance.RaycastAtCurrentMousePosition( true );

         for ( int iii = 0; iii < results.Count; iii++ )
         {
            var result = results[iii];
            var node = result.collider.GetComponent<DotToDotNode>();

            if ( node != null )
            {
               CheckNodeCollision( node );
            }
         }
      }
   }

   #region Grid Creation

   private void CreateGrid()
   {
      // Half the input area's size. Columns therefore sit at 0, half and full width from the
      // anchor, and rows step downward the same way; a width of 300 gives x at 0, 150 and 300.
      var xDistance = m_InputArea.sizeDelta.x / 2;
      var yDistance = m_InputArea.sizeDelta.y / 2;

      m_Nodes = new List<DotToDotNode>();

      int index = 0;

      for ( int x = 0; x < Columns; x++ )
      {
         // Rows form the inner loop, so the index grows down a column first: the node at x 1, y 2
         // gets index 5.
         for ( int y = 0; y < Rows; y++ )
         {
            var node = m_Cloner.Clone<RectTransform>();

            node.transform.SetParent( m_InputArea.FindChild( "Nodes" ) );
            node.transform.localScale = Vector3.one;

            var xPos = xDistance * x;
            var yPos = -( yDistance * y );

            var pos = new Vector3( xPos, yPos, 0f );

            node.anchoredPosition3D = pos;
            node.GetComponent<DotToDotNode>().SetIndex( index );
            m_Nodes.Add( node.GetComponent<DotToDotNode>() );

            index++;
         }
      }
   }

   #endregion

   #region Pattern Related Code

   private void CreatePattern()
   {
      if ( !m_Reseting )
      {
         m_Reseting = true;

         // UpdatePatternIndex wraps m_PatternIndex, which keeps it inside m_Patterns.
         m_Pattern = m_Patterns[m_PatternIndex];

         // The order matters: link the nodes, draw their lines, then mark them. ResetNodes reads
         // the first and last entries of m_Pattern, so an empty pattern would throw there.
         ConnectNodes();

         for ( int i = 0; i < m_Nodes.Count; i++ )
         {
            m_Nodes[i].ConnectLines();
         }

         ResetNodes();
         UpdateGrid();

         m_Reseting = false;
         m_Failed = false;

         // Input is re-enabled only if the pointer isn't still held, so a drag carried over from
         // the last pattern can't start the new one.
         if ( GameTimer.IsEnabled && !m_HeldDown )
         {
            m_CanPress = true;
         }
      }
   }

   private void ResetNodes()
   {
      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         m_Nodes[i].SetSymbol( DotToDotNode.Symbol.None );
         m_Nodes[i].SetHitBox( true );

         // The first node is marked complete straight away and the last gets its own symbol.
         // Because of the else, a one-entry pattern is marked First only.
         if ( m_Nodes[i].Index == m_Pattern[0] )
         {
            m_Nodes[i].SetSymbol( DotToDotNode.Symbol.First );
            m_Nodes[i].ChangeState( DotToDotNode.State.Complete, false );
         }

         else if ( m_Nodes[i].Index == m_Pattern[m_Pattern.Count - 1] )
         {
            m_Nodes[i].SetSymbol( DotToDotNode.Symbol.Last );
         }

         // Nodes outside the pattern lose their hit box and are dimmed, so raycasts can never
         // reach them.
         if ( !m_Pattern.Contains( m_Nodes[i].Index ) )
         {
            m_Nodes[i].SetHitBox( false );
            m_Nodes[i].SetAlpha( AlphaMin );
         }
      }
   }

   private void ConnectNodes()
   {
      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         m_Nodes[i].Unlink();
      }

      DotToDotNode prev = null;

      // Walks consecutive pairs and links pattern[i] to pattern[i + 1]; for [0, 4, 8] this gives 0
      // to 4 and 4 to 8. prev is looked up once, at the first entry, then carried forward.
      for ( int i = 0; i < m_Pattern.Count; i++ )
      {
         if ( prev == null )
         {
            prev = m_Nodes.Find( obj => obj.Index == m_Pattern[i] );
         }

         if ( i + 1 < m_Pattern.Count )
         {
            var next = m_Nodes.Find( obj => obj.Index == m_Pattern[i + 1] );

            prev.Link( next );

            prev = next;
         }
      }
   }

   private void UpdateGrid()
   {
      // Marks the last hit node complete and the node at m_CurrentIndex as Next. When the index
      // has run off the end, it is clamped: with 3 entries and index 3, it logs the error and
      // looks up entry 2.
      if ( m_PreviousNode != null && m_CurrentIndex <= m_Pattern.Count )
      {
         m_PreviousNode.ChangeState( DotToDotNode.State.Complete, false );

         if ( m_CurrentIndex >= m_Pattern.Count )
         {
           Debug.LogError( "Pattern count is: " + m_Pattern.Count + " but Current index is: " + m_CurrentIndex );
            m_CurrentIndex = m_Pattern.Count - 1;
         }

         var node = m_Nodes.Find( obj => obj.Index == m_Pattern[m_CurrentIndex] );

         if ( node != null )
         {
            node.ChangeState( DotToDotNode.State.Next, false );
         }
      }
   }

   private void SetAlphas( bool full )
   {
      float alpha = full ? 1f : AlphaMin;

      m_Nodes.ForEach( n => n.SetAlpha( alpha ) );
   }

   private void CheckNodeCollision( DotToDotNode node )
   {
      // Hits that arrive after the pattern is finished are ignored.
      if ( m_CurrentIndex < m_Pattern.Count )
      {
         UpdateGrid();

         // The first correct hit only plays a sound. Each later correct hit plays a different
         // sound, grows the previous node's connection and adds score.
         if ( m_Pattern[m_CurrentIndex] == node.Index )
         {
            if ( m_PreviousNode != null )
            {
               SFXManager.Instance.CorrectSmall();

               m_PreviousNode.IncreaseConnection();
               IncreaseScore();
            }
            else
            {
               SFXManager.Instance.MinigameInteract();
            }

            m_PreviousNode = node;

            m_CurrentIndex++;

            // Hitting the last node calls CompletePattern. After 0.5 s the nodes dim, the success
            // animation plays, and PatternReset moves on to the next pattern.
            if ( m_CurrentIndex >= m_Pattern.Count )
            {
               CompletePattern();

               this.WaitFor( 0.5f, () =>
               {
                  SetAlphas( false );

                  m_PlayerController.PlaySuccess( () =>
                  {
                     PatternReset();
                  } );
               } );
            }
         }

         else
         {
            UpdateGrid();

            // Staying over the node just reached is allowed, since the pointer lingers on it while
            // dragging; before any hit this checks the first node. Any other pattern node fails.
            // With [0, 4, 8] after hitting 0 and 4, node 4 is tolerated but node 0 fails.
            int index = Mathf.Max( m_CurrentIndex - 1, 0 );

            if ( m_Pattern[index] != node.Index )
            {
               FailedPattern();

               this.WaitFor( 0.5f, () =>
               {
                  SetAlphas( false );

                  m_PlayerController.PlayFail( () =>
                  {
                     PatternReset();
                  } );
               } );

            }
         }
      }
   }

   /// <summary>
   /// Clears all nodes and the pattern and restores full alpha. Unless told otherwise it advances
   /// to the next pattern, then builds it.
   /// </summary>
   private void PatternReset( bool updateIndex = true )
   {
      HardReset();
      SetAlphas( true );

      if ( updateIndex )
      {
         UpdatePatternIndex();
      }

      CreatePattern();
   }

   private void UpdatePatternIndex()
   {
      // Cycles through the patterns: with 3 patterns the index runs 0, 1, 2, 0.
      if ( m_PatternIndex < m_Patterns.Count - 1 )
      {
         m_PatternIndex++;
      }
      else
      {
         m_PatternIndex = 0;
      }
   }

   /// <summary>
   /// Restarts progress on the same pattern without relinking or redrawing the nodes.
   /// </summary>
   private void SoftReset()
   {
      m_PreviousNode = null;
      m_CurrentIndex = 0;

      ResetNodes();
      UpdateGrid();
   }

   private void Reset()
   {
      m_PreviousNode = null;
      m_CurrentIndex = 0;

      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         m_Nodes[i].Reset();
      }

      UpdateGrid();
   }

   private void HardReset()
   {
      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         m_Nodes[i].Unlink();
      }

      // Emptied here and refilled by CreatePattern. The UpdateGrid call in Reset doesn't read the
      // pattern, because m_PreviousNode has just been cleared.
      m_Pattern = new List<int>();

      Reset();
   }
   #endregion

   #region Pattern Completion/Failure Related Code

   protected override void CompletePattern()
   {
      base.CompletePattern();

      SFXManager.Instance.CorrectPattern();
      IncreaseMultiplier();

      // Runs before the caller starts its 0.5 s wait, so stopping coroutines here does not cancel
      // that wait.
      StopAllCoroutines();

      PlayTextFeedback( MinigameSuccess.Success );

      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         if ( m_Pattern.Contains( m_Nodes[i].Index ) )
         {
            m_Nodes[i].ChangeState( DotToDotNode.State.Complete, true );
         }
      }
   }

   private void FailedPattern()
   {
      SFXManager.Instance.IncorrectBig();
      DecreaseMultiplier( Multiplier );

      // Input goes off and m_Failed is set, so the exit handler won't turn input back on before
      // PatternReset runs.
      m_CanPress = false;
      m_Failed = true;

      StopAllCoroutines();

      PlayTextFeedback( MinigameSuccess.Fail);

      ResetNodes();

      for ( int i = 0; i < m_Nodes.Count; i++ )
      {
         if ( m_Pattern.Contains( m_Nodes[i].Index ) )
         {
            m_Nodes[i].ChangeState( DotToDotNode.State.Failed, true );
         }
      }
   }

   #endregion

   #region Pattern Generation Code

   /// <summary>
   /// Builds a random path of amount node indices over the 3x3 grid. Each node is linked to its
   /// in-grid neighbours in all eight directions, so a corner gets 3, an edge 5 and the centre 8.
   /// The path starts at a random node, and each step moves to a random linked neighbour.
   /// </summary>
   public List<int> Generate( int amount )
   {
      var nodes = new GeneratedNode[Columns, Rows];

      int index = 0;

      for ( int x = 0; x < Columns; x++ )
      {
         for ( int y = 0; y < Rows; y++ )
         {
            nodes[x, y] = new GeneratedNode( index );
            index++;
         }
      }

      for ( int x = 0; x < Columns; x++ )
      {
         for ( int y = 0; y < Rows; y++ )
         {
            if ( ( x - 1 ) >= 0 )
            {
               nodes[x, y].AddLink( nodes[x - 1, y] );

               if ( ( y - 1 ) >= 0 )
               {
                  nodes[x, y].AddLink( nodes[x - 1, y - 1] );
               }

               if ( ( y + 1 ) < Rows )
               {
                  nodes[x, y].AddLink( nodes[x - 1, y + 1] );
               }
            }

            if ( ( x + 1 ) < Columns )
            {
               nodes[x, y].AddLink( nodes[x + 1, y] );

               if ( ( y - 1 ) >= 0 )
               {
                  nodes[x, y].AddLink( nodes[x + 1, y - 1] );
               }

               if ( ( y + 1 ) < Rows )
               {
                  nodes[x, y].AddLink( nodes[x + 1, y + 1] );
               }
            }

            if ( ( y - 1 ) >= 0 )
            {
               nodes[x, y].AddLink( nodes[x, y - 1] );
            }

            if ( ( y + 1 ) < Rows )
            {
               nodes[x, y].AddLink( nodes[x, y + 1] );
            }
         }
      }

      var pattern = new List<int>();

      GeneratedNode prev = null;

      for ( int i = 0; i < amount; i++ )
      {
         if ( prev == null )
         {
            var x = Utilities.GetRandom( 0, Columns );
            var y = Utilities.GetRandom( 0, Rows );

            prev = nodes[x, y];

            pattern.Add( prev.Index );
         }
         else
         {
            var next = prev.Linked.GetRandom();

            // A candidate is redrawn when prev already has one outgoing connection and the
            // candidate isn't in the pattern yet. So a node the path leaves a second time must
            // lead back into nodes already visited.
            while ( pattern[pattern.Count - 1] == next.Index || ( prev.Connected.Count == 1 && !pattern.Contains( next.Index ) ) )
            {
               next = prev.Linked.GetRandom();
            }

            prev.Connect( next );
            // Removing prev from next's links stops the path from stepping straight back along the
            // edge it just used.
            next.RemoveLink( prev );

            prev = next;

            pattern.Add( prev.Index );
         }
      }

      return pattern;
   }

   public void OnBtnPlayAreaEnter( Interaction eventData )
   {
      // A press is registered only while input is enabled.
      if ( m_CanPress )
      {
         m_HeldDown = true;
      }
   }

   public void OnBtnPlayAreaExit( Interaction eventData )
   {
      if ( m_CanPress )
      {
         m_HeldDown = false;

         // Leaving before or right after the first node quietly restarts the pattern. Leaving partway
         // through counts as a fail, and leaving once the pattern is done does nothing.
         if ( m_CurrentIndex <= 1 )
         {
            SoftReset();
         }
         else if ( m_CurrentIndex != m_Pattern.Count )
         {
            FailedPattern();

            this.WaitFor( 0.5f, () =>
            {
               SetAlphas( false );

               m_PlayerController.PlayFail( () =>
               {
                  PatternReset();
               } );
            } );
         }
      }
      else if ( GameTimer.IsEnabled && m_HeldDown )
      {
         // If input is off and the pointer leaves while still marked held, the hold is cleared.
         // Input comes back only if no fail is pending.
         m_CanPress = !m_Failed;
         m_HeldDown = false;
      }
   }

   #endregion
}
