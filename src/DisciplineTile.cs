/*
 * Shows one training discipline as a tile. Awake caches the child images and texts by name.
 * PopulateWith fills them from a TrainingDiscipline, picks the background from the fighter's
 * current belt in that discipline, and toggles the locked state. The lock overlay's
 * AnimationPlayer is driven from outside through PlayUnlockAnimation and StopUnlockAnimation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisciplineTile : Tile<TrainingDiscipline>
{
   [SerializeField] private DisciplineSprites m_Images;
   [SerializeField] private DisciplineSprites m_Icons;
   [SerializeField] private BeltSprites m_Gradients;

   private AnimationPlayer m_LockAnim;

   private Image m_ImgIconSmall;
   private Image m_ImgIconLarge;
   private Image m_ImgBg;

   private List<Text> m_TxtDetails;
   private Text m_TxtName;

   protected override void Awake()
   {
      base.Awake();

      m_LockAnim = m_Locked.GetComponent<AnimationPlayer>();

      RectTransform main = m_Transform.FindRect( "Main" );
      RectTransform title = main.FindRect( "Title" );
      m_ImgIconSmall = title.FindComponent<Image>( "ImgIcon" );
      m_ImgIconLarge = main.FindComponent<Image>( "ImgIcon" );
      m_ImgBg = main.FindComponent<Image>( "ImgBg" );
      m_TxtName = title.FindComponent<Text>( "Txt" );

      var details = m_Transform.FindComponents<RectTransform>( "Details" );
      // One Text per "Details" child; PopulateWith fills them by position.
      m_TxtDetails = details.Extract( r => r.FindComponent<Text>( "Txt" ) );
   }

   protected override void PopulateWith( TrainingDiscipline data )
   {
      var belt = GameState.Fighter.Training.GetBelt( data.Type );

      m_ImgIconSmall.sprite = m_Icons.GetImage( data.Type );
      m_ImgIconLarge.sprite = m_Images.GetImage( data.Type );
      m_ImgBg.sprite = m_Gradients.GetImage( belt );

      // An icon is hidden when its sprite set has no image for this discipline type.
      m_ImgIconLarge.SetActive( m_ImgIconLarge.sprite != null );
      m_ImgIconSmall.SetActive( m_ImgIconSmall.sprite != null );

      List<string> details = data.GetDetails();

      // The loop runs over the text slots, not over the details. GetDetails must therefore return
      // at least as many strings as there are Details children, or the indexing throws.
      for ( int i = 0; i < m_TxtDetails.Count; i++ )
      {
         m_TxtDetails[i].text = details[i];
      }

      m_TxtName.text = data.Name;

      bool locked = data.IsLocked();

      ToggleLocked( locked );
   }

   public void PlayUnlockAnimation()
   {
      m_LockAnim.Play("Play");
   }

   public void StopUnlockAnimation()
   {
      m_LockAnim.Play( "Stop" );
   }
}
