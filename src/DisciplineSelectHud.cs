/*
 * Drives the screen where the player picks a training discipline. Awake finds the tile panel and
 * subscribes to its Selected event. Start shows the plebs and begins the screen; once both the
 * base screen and the panel population have finished, it shows the tutorial and re-enables input.
 * If a new discipline can be unlocked, it also plays every tile's unlock animation and shows an
 * info dialog. Tapping a tile either ignores it, explains why it is locked, offers to unlock it,
 * or stores it in TrainingInfo and moves on to SessionSelectHud.
 */
using System;
using UnityEngine;

public class DisciplineSelectHud : HudController
{
   private DisciplineTilePanel m_DisciplinesPanel;

   protected override void Awake()
   {
      base.Awake();

      m_DisciplinesPanel = m_Transform.GetComponentInChildren<DisciplineTilePanel>();
      m_DisciplinesPanel.Selected += OnDisciplineSelected;
   }

   protected override void Start()
   {
      base.Start();

      SceneManager.Instance.Environment.ToggleAllPlebs( true );

      this.BeginScreen( true, () =>
      {
         if ( Data.Instance.Training.CanUnlockNewDiscipline() )
         {
            m_DisciplinesPanel.Tiles.ForEach( d =>
            {
               d.PlayUnlockAnimation();
            } );

            var dialog = Dialogger.Instance.Info();
            dialog.SetText( "training-discipline-unlock" );
         }
      } );
   }

   protected override void BeginScreen( bool enableInput = true, Action callback = null )
   {
      // The task waits for two completions, the base screen and the panel population, before
      // running its body. Because base is passed false, input stays off until both are done.
      // callback may be null, which is why AttemptInvoke is used on it.
      var task = new Task( 2, () =>
      {
         Dialogger.Instance.TutorialStandalone( TutorialArea.DisciplineSelect );
         ButtonManager.Instance.ToggleInput( true );
         callback.AttemptInvoke();
      } );

      base.BeginScreen( false, task.Increment );
      RefreshDisciplinePanel( TransitionDirection.Forward, task.Increment );
   }

   protected override void LeaveScreen()
   {
      this.ToScreen<GymHud>( true, TransitionDirection.Forward );
   }

   public override void Transition( TransitionType type, TransitionDirection direction, Action callback )
   {
      // Same two-step join: callback runs only after both the base HUD and the discipline panel
      // have finished transitioning.
      var task = new Task( 2, callback );

      base.Transition( type, direction, task.Increment );
      m_DisciplinesPanel.Transition( type, direction, task.Increment );
   }

   private void RefreshDisciplinePanel( TransitionDirection direction, Action callback )
   {
      var disciplines = Data.Instance.Training.Disciplines;
      m_DisciplinesPanel.Populate( disciplines, direction, callback );
   }

   private void OnDisciplineSelected( DisciplineTile tile )
   {
      var discipline = tile.Item;

      // The None discipline is the placeholder tile and ignores taps.
      if ( discipline.Type == Discipline.None )
      {
         return;
      }

      if ( discipline.IsLocked() )
      {
         // A locked discipline that can't be unlocked yet gets an info dialog whose text is filled
         // with the localised orange belt colour.
         if ( !Data.Instance.Training.CanUnlockNewDiscipline() )
         {
            var colour = DisciplineBelt.Orange.ToLocalisedString();
            var dialog = Dialogger.Instance.Info();
            dialog.SetText( "locked-discipline", colour );
         }
         else
         {
            DialogConfirm dialog = Dialogger.Instance.Confirm();
            dialog.SetText( "training-discipline-confirm", discipline.Name );

            // The unlock runs only when the primary button is pressed. It unlocks the discipline,
            // grants its starting skills and drops discipline messages. It then refreshes every
            // tile so the locked state updates, and stops every unlock animation.
            dialog.BtnPrimary += () =>
            {
               GameState.Fighter.Training.UnlockDiscipline( discipline.Type );
               GameState.Fighter.Skills.AddSkills( Data.Instance.Skills.GetStarting( discipline.Type ) );

               GameState.Fighter.Messages.RemoveAll( m => m.Type == MessageAreaType.Discipline );

               m_DisciplinesPanel.Tiles.ForEach( t => t.Refresh() );
               m_DisciplinesPanel.Tiles.ForEach( t => t.StopUnlockAnimation() );

               dialog.Close();
            };
         }
      }
      else
      {
         // An unlocked discipline is handed to TrainingInfo before moving on, so the session
         // screen can read the choice.
         TrainingInfo.Instance.SetDiscipline( tile.Item );

         this.ToScreen<SessionSelectHud>();
      }
   }
}
