/*
 * Shows one reward in a panel. Awake maps each RewardType to the child RectTransform named after
 * it, and Initialise turns on only the matching root and fills it. An equipment reward spawns a
 * RewardEquipment prefab whose camera draws into a new render texture shown in a RawImage.
 * OnDisable destroys that instance and releases the texture, and Initialise calls it first, so a
 * second equipment reward replaces the first. Currency and belt rewards invoke the callback
 * directly, while skill and equipment rewards pass it on to their components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject m_EquipmentPrefab;

    [SerializeField]
    private BeltSprites m_BeltImages;

    private Dictionary<RewardType, RectTransform> m_RewardRoots;
    private RewardEquipment m_Equipment;
    private RenderTexture m_EquipmentRender;

    private RawImage m_ImgEquipment;
    private CombatSkillItem m_Skill;
    private Image m_ImgBelt;
    private Text m_TxtSummary;

    #region MONO
    private void Awake( )
    {
        // get reward roots
        m_RewardRoots = new Dictionary<RewardType, RectTransform>( );

        List<RectTransform> rewards = transform.FindComponents<RectTransform>( "Reward" );
        List<RewardType> types = Utilities.GetValues<RewardType>( );
        {
            for( int t = 0; t < types.Count; t++ )
            {
                // Roots are matched by exact name against the enum's string; a type with no
                // matching child is left out of the map.
                RectTransform reward = rewards.Find( ( r )=>
                {
                    return r.name == types[t].ToString( );
                } );

                if( reward != null )
                {
                    m_RewardRoots.Add( types[t], reward );
                }
            }
        }

        // These indexers throw KeyNotFoundException when the Move, Equipment or DisciplineRank
        // root is absent.
        m_Skill = m_RewardRoots[RewardType.Move].GetComponentInChildren<CombatSkillItem>( );

        m_ImgEquipment = m_RewardRoots[RewardType.Equipment].FindComponent<RawImage>( "ImgRender" );

        m_ImgBelt = m_RewardRoots[RewardType.DisciplineRank].FindComponent<Image>( "ImgBg" );

        m_TxtSummary = transform.FindComponent<Text>( "Summary/Txt" );
    }

    private void OnDisable( )
    {
        if( m_Equipment != null )
        {
            m_Equipment.Destroy( );
        }

        if( m_EquipmentRender != null )
        {
            m_EquipmentRender.Release( );
            Destroy( m_EquipmentRender );
        }
    }
    #endregion MONO

    public void Initialise( Reward reward, Action callback )
    {
        RewardType type = reward.Type;
        foreach( KeyValuePair<RewardType, RectTransform> root in m_RewardRoots )
        {
            // Every other root is turned off, so only one reward shows when the panel is reused.
            root.Value.SetActive( root.Key == type );
        }

        if( type == RewardType.Move )
        {
            Skill skill = reward.GetReward<Skill>( );
            m_Skill.Initialise( skill, callback );
            m_Skill.ToggleInteractable( false );

            m_TxtSummary.LocaliseText( "reward-skill", skill.Move.Name );
        }
        else if( type == RewardType.Hard || type == RewardType.Soft )
        {
            // The reward type's name is parsed as a CurrencyType, so CurrencyType must have
            // members named Hard and Soft.
            string currencyText = type.ToString( ).ParseEnum<CurrencyType>( ).ToLocalisedString( );
            m_TxtSummary.LocaliseText( "reward-currency", reward.GetReward<int>( ), currencyText );

            callback.AttemptInvoke( );
        }
        else if( type == RewardType.Equipment )
        {
            // Clears any model and render texture left from an earlier equipment reward before new
            // ones are made.
            OnDisable( );

            BrowseableVariant equipment = reward.GetReward<BrowseableVariant>( );

            m_TxtSummary.LocaliseText( "reward-equipment", equipment.Product.Name );

            m_Equipment = m_EquipmentPrefab.Clone<RewardEquipment>( );
            m_Equipment.Initialise( equipment, callback );

            // Setup Render Texture
            m_EquipmentRender = new RenderTexture( 500, 300, 16, RenderTextureFormat.ARGB32 );
            m_EquipmentRender.filterMode = FilterMode.Trilinear;
            m_EquipmentRender.name = name + "_" + equipment.Id;
            m_EquipmentRender.Create( );

            // The prefab must have a Camera among its children.
            Camera camera = m_Equipment.GetComponentInChildren<Camera>( );
            camera.targetTexture = m_EquipmentRender;

            // Setup image on panel
            m_ImgEquipment.texture = m_EquipmentRender;
        }
        else if( type == RewardType.DisciplineRank )
        {
            // The payload pairs A, the discipline, with B, the belt reached; B also picks the belt
            // sprite.
            var reward2 = reward.GetReward<Tuple<Discipline, DisciplineBelt>>( );

            string discipline = reward2.A.ToLocalisedString( );
            string belt = reward2.B.ToLocalisedString( );

            m_ImgBelt.sprite = m_BeltImages.GetImage( reward2.B );
            m_TxtSummary.LocaliseText( "reward-belt", discipline, belt );

            callback.AttemptInvoke( );
        }
    }
}
