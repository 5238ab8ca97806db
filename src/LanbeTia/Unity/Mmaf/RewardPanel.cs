/*
 * Shows one reward in the panel. Awake maps child rects named after RewardType values. Initialise
 * shows only the root for the reward's type, clears the earlier skill tile or rendered character,
 * fills in content for that type and sets the summary. Plain types invoke the callback at once;
 * skill, equipment and bundle rewards pass it to whatever loads their content. OnDisable runs the
 * same cleanup.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Shows a pretty picture for whatever reward you've won.
	/// </summary>
	public class RewardPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_EquipmentPrefab;
		[SerializeField]
		private GameObject m_SkillPrefab;
		[SerializeField]
		private CurrencySprites m_CurrencyIcons;
		[SerializeField]
		private BeltSprites m_BeltImages;
		private Dictionary< RewardType, RectTransform > m_RewardRoots;
		private RenderCharacter m_Character;

		private RawImage m_ImgEquipment;
		private RawImage m_ImgBundle;
		private SkillTile m_SkillTile;
		private Image m_ImgBelt;
		private RectTransform m_RectSummary;
		private Image m_ImgSummaryIcon;
		private Text m_TxtSummary;
		private RewardType m_Type;

		#region MonoBehaviour

		private void Awake()
		{
			m_RewardRoots = new Dictionary< RewardType, RectTransform >();
			// Types without a matching rect get no entry, but the Equipment, Bundle and
			// DisciplineRank roots must exist or the lookups below throw.
			List< RectTransform > rects = transform.FindComponents< RectTransform >( "Reward" );
			List< RewardType >types = Utilities.GetValues< RewardType >();
			for ( int i = 0; i < types.Count; i++ )
			{
				RectTransform rt = rects.Find( r => r.name == types[ i ].ToString() );
				if ( rt != null )
				{
					m_RewardRoots.Add( types[ i ], rt );
				}
			}
			m_ImgEquipment = m_RewardRoots[ RewardType.Equipment ].FindComponent< RawImage >( "ImgRender" );
			m_ImgBundle = m_RewardRoots[ RewardType.Bundle ].FindComponent< RawImage >( "ImgRender" );
			m_ImgBelt = m_RewardRoots[ RewardType.DisciplineRank ].FindComponent< Image >( "ImgBg" );

			m_RectSummary = transform.FindRect( "Summary" );
			m_ImgSummaryIcon = m_RectSummary.FindComponent< Image >( "ImgIcon" );
			m_TxtSummary = m_RectSummary.FindComponent< Text >( "Txt" );
		}

		private void OnDisable()
		{
			Cleanup();
		}

		#endregion

		public void Initialise( Reward reward, Action callback )
		{
			m_Type = reward.Type;

			foreach ( KeyValuePair< RewardType, RectTransform > kvp in m_RewardRoots )
			{
				kvp.Value.SetActive( kvp.Key == m_Type );
			}

			// Runs after the roots are toggled and before anything new is built, so a previous
			// tile or character never stays alongside the new one.
			Cleanup();

			if ( m_Type == RewardType.Move )
			{
				m_SkillTile = m_SkillPrefab.Clone< SkillTile >();
				RectTransform rect = m_SkillTile.GetRect();
				rect.ParentTo( m_RewardRoots[ m_Type ] );
				rect.AnchorTo( 0.5f, 0.5f );

				Skill skill = reward.GetSkill();
				SetSummaryText( skill.Move.Name );
				m_SkillTile.SetLoadingCompleteHandler( callback );
				m_SkillTile.Initialise( skill, 0 );
				m_SkillTile.ToggleInteractable( false );
			}
			else if ( reward.IsCurrency() )
			{
				// The RewardType name is parsed as a CurrencyType, so currency reward types must
				// share their names with the currency values.
				CurrencyType cType = m_Type.ToString().ParseEnum< CurrencyType >();
				SetSummaryIcon( m_CurrencyIcons.GetImage( cType )  );
				SetSummaryText( reward.Summary );
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.Energy )
			{
				int max = CurrencyState.Maximum[ CurrencyType.Energy ];
				const string energy = "reward-energy";
				int energyAmount = reward.GetInt();
				// With a maximum of 10, an amount of 12 shows the "reward-energy-refill" text,
				// while an amount of 4 shows "reward-energy" with 4.
				if ( energyAmount >= max )
				{
					LocaliseSummaryText( energy + "-refill" );
				}
				else
				{
					LocaliseSummaryText( energy, energyAmount );
				}
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.MaxEnergy )
			{
				LocaliseSummaryText( "reward-maxenergy", reward.GetInt() );
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.MaxHealth )
			{
				LocaliseSummaryText( "reward-maxhealth", reward.GetInt() );
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.MaxStamina )
			{
				LocaliseSummaryText( "reward-maxstamina", reward.GetInt() );
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.Nickname )
			{
				LocaliseSummaryText( "reward-nickname" );
				callback.AttemptInvoke();
			}
			else if ( m_Type == RewardType.Equipment )
			{
				EquippableVariant equipment = reward.GetEquipment();
				SetSummaryText( equipment.Product.Name );

				Vector2 size = m_ImgEquipment.rectTransform.rect.size;
				// The character is rendered into a texture the size of the equipment image, and
				// that texture is then shown by the image.
				m_Character = CharacterRenderer.Create( CharacterType.RewardEquipment, size, 0, null );
				m_Character.Equipment.Initialise( equipment, callback );
				m_ImgEquipment.texture = m_Character.Texture;
			}
			else if ( m_Type == RewardType.Bundle )
			{
				EquippableVariant bundle = reward.GetBundle();
				SetSummaryText( bundle.Product.Name );

				// The default shorts are equipped before the bundle item.
				CustomiseState state = new CustomiseState();
				state.EquipDefaultShorts();
				state.EquipItem( bundle );

				RewardController controller = null;
				m_Character = CharacterRenderer.Create< RewardController >( CharacterType.RewardMan, m_ImgBundle, ref controller );
				controller.SetEquipment( state, callback );
			}
			else if ( m_Type == RewardType.DisciplineRank )
			{
				global::Tuple< Discipline, DisciplineBelt > belt = reward.GetBelt();
				string disciplineString = belt.A.ToLocalisedString();
				string beltString = belt.B.ToLocalisedString();
				m_ImgBelt.sprite = m_BeltImages.GetImage( belt.B );
				SetSummaryText( disciplineString + " " + beltString );
				callback.AttemptInvoke();
			}
			else
			{
				Debug.Log( "Unsupported type: " + m_Type, this );
				callback.AttemptInvoke();
			}

			if ( m_ImgSummaryIcon != null )
			{
				// The summary is resized to its text, and the icon is shown only for currency
				// rewards.
				m_RectSummary.StretchToFitWidth( m_TxtSummary, 2 );
				m_ImgSummaryIcon.SetActive( reward.IsCurrency() );
			}
		}

		private void Cleanup()
		{
			if ( m_SkillTile != null )
			{
				Destroy( m_SkillTile.gameObject );
			}

			// Skipped once the renderer is gone, for example when it has been destroyed before
			// this panel is disabled.
			if ( m_Character != null && CharacterRenderer.IsAlive )
			{
				CharacterRenderer.DestroyCharacter( m_Character );
			}
		}

		private void SetSummaryIcon( Sprite sprite )
		{
			m_ImgSummaryIcon.sprite = sprite;
		}

		private void SetSummaryText( string text )
		{
			// The summary text is optional, so a panel without one simply drops it.
			if ( m_TxtSummary != null )
			{
				m_TxtSummary.text = text;
			}
		}

		private void LocaliseSummaryText( string key, params object[] args )
		{
			if ( m_TxtSummary != null )
			{
				m_TxtSummary.LocaliseText( key, args );
			}
		}

		private bool IsRender()
		{
			// True for the two types whose picture is a rendered character texture.
			List< RewardType > types = new List< RewardType > { RewardType.Equipment, RewardType.Bundle };
			return types.Contains( m_Type );
		}
	}
}
