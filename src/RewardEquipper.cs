/*
 * Builds a character wearing one equipment or tattoo variant, for showing a reward. Equip removes
 * the previous models but keeps the skeleton. It then runs a chain of asynchronous loads, each
 * started from the previous step's callback: the skeleton with its animator, one or two body
 * parts, default shorts when legs would be bare, and then the item itself. The chain shares the
 * fields m_Item and m_BodyPart, which are swapped for a while during the build. Every loaded model
 * is registered with the ModelSwitcher against the skeleton, and the caller finally receives the
 * skeleton's Animator.
 */
using UnityEngine;
using System;

using Collection = System.Collections.Generic.List<UnityEngine.Transform>;

[RequireComponent( typeof( ModelSwitcher ) )]
public class RewardEquipper : MonoBehaviour
{
    private const string MaterialRoot = "equipment/materials/";
    private const string TextureRoot = "equipment/textures/";
    /// <summary>
    /// Models are loaded from bundle ModelRoot plus a bundle name, and materials from bundle
    /// AssetRoot plus a bundle name under MaterialRoot.
    /// </summary>
    private const string ModelRoot = "equipment/models/";
    private const string AssetRoot = "equipment/assets/";

    /// <summary>
    /// Items on these layers, or of the types below, use one material for every body, named by the
    /// item id alone; every other item appends the body id.
    /// </summary>
    private static readonly System.Collections.Generic.List<EquipmentLayer> NonSpecificMaterialLayers = new System.Collections.Generic.List<EquipmentLayer>()
    {
        EquipmentLayer.Beard ,
        EquipmentLayer.Hair
    };

    private static readonly System.Collections.Generic.List<EquipmentType> NonSpecificMaterialTypes = new System.Collections.Generic.List<EquipmentType>()
    {
        EquipmentType.Daredevil,
        EquipmentType.Beret,
        EquipmentType.Bandana,
        EquipmentType.ArmWraps,
        EquipmentType.ThaiWraps,
        EquipmentType.HockeyMask,
        EquipmentType.Necker,
        EquipmentType.BlindFold,
        EquipmentType.Glasses,
        EquipmentType.Shades,
        EquipmentType.Goggles,
    };

    /// <summary>
    /// For items on these layers, the body model name gets the item's equipment type inserted, so
    /// the torso or leg model that matches that garment is loaded.
    /// </summary>
    private static readonly System.Collections.Generic.List<EquipmentLayer> AffectedModelLayers = new System.Collections.Generic.List<EquipmentLayer>()
    {
        EquipmentLayer.TorsoOuter,
        EquipmentLayer.TorsoMedium,
        EquipmentLayer.TorsoInner,
        EquipmentLayer.LegOuter,
        EquipmentLayer.LegInner,
        EquipmentLayer.KneeSupports,
        EquipmentLayer.AnkleSupports,
    };

    /// <summary>
    /// Tattoos are never spawned as separate models; they are written as a texture into the body
    /// renderers' _Tattoo slot.
    /// </summary>
    private static readonly System.Collections.Generic.List<EquipmentLayer> TattooLayers = new System.Collections.Generic.List<EquipmentLayer>()
    {
        EquipmentLayer.FaceTattoo ,
        EquipmentLayer.BodyTattoo ,
    };

    /// <summary>
    /// Item id of the shorts fitted under bare legs; Awake resolves it to a variant.
    /// </summary>
    private const string DefaultShortsId = "eqp1";

    private BrowseableVariant m_DefaultShorts;

    private BrowseableVariant m_Item;

    private ModelSwitcher m_Switcher;
    private Animator m_Animator;

    private Transform m_Parent;
    private GameObject m_Skeleton;

    private BodyPart m_BodyPart;
    private string m_SkinColour;
    private string m_SkinId;
    private string m_BodyId;
    private string m_HeadId;

    private void Awake( )
    {
        // Defaults come from the first body, its first head and the first variation of the first
        // skin in stock, so those lists must be non-empty when this component wakes.
        BodyType body = Singleton<Data>.Instance.Stock.Bodies[0];
        BrowseableVariation skin = Singleton<Data>.Instance.Stock.Skins[0].Variations[0];

        m_DefaultShorts = Singleton<Data>.Instance.Stock.GetEquipmentVariant( DefaultShortsId );

        m_SkinColour = skin.PrimaryColour.ToString( );
        m_SkinId = skin.Id;

        m_HeadId = body.Heads[0].Id;
        m_BodyId = body.Id;

        m_Parent = transform;
        m_Switcher = GetComponent<ModelSwitcher>( );
    }

    public void SetLayer( int layer )
    {
        m_Parent.SetLayerRecursively( layer );
    }

    public void Equip( RuntimeAnimatorController controller, BrowseableVariant variant, Action<Animator> callback )
    {
        // Stops loads started with this component as host (every Assets.LoadAsset call here passes
        // this), before the old models are cleared.
        this.StopLoadingByHost( );

        ClearEquipment( );

        m_Item = variant;
        // GetBodyPart throws ArgumentException for a tattoo whose layer is neither FaceTattoo nor
        // BodyTattoo.
        m_BodyPart = GetBodyPart( );

        // m_Animator is read only when the chain ends, after SpawnSkeleton has set it.
        BeginBuild( controller, ( ) => { callback.AttemptInvoke( m_Animator ); } );
    }

    private void ClearEquipment( )
    {
        m_Switcher.RemoveAllItems( );

        Collection children = transform.GetChildren( );

        // GetChildren returns a separate list, so unparenting inside the loop does not skip
        // entries; children whose name contains "skeleton" are kept for reuse.
        for( int i = 0; i < children.Count; i++ )
        {
            if( !children[i].name.Contains( "skeleton" ) )
            {
                Destroy( children[i].gameObject );
                // Destroy is deferred to the end of the frame, so the child is also unparented at
                // once to leave the hierarchy before new models are added.
                children[i].SetParent( null );
            }
        }
    }

    private void BeginBuild( RuntimeAnimatorController controller, Action callback )
    {
        SpawnSkeleton( controller, ( ) => { OnSpawnedSkeleton( callback ); } );
    }

    private void OnSpawnedSkeleton( Action callback )
    {
        // if is tattoo then add torso as toFit will be head
        if( IsTattoo( ) && m_BodyPart != BodyPart.Head )
        {
            m_BodyPart = BodyPart.Torso;
            SpawnBody( ( ) =>
            {
                m_BodyPart = BodyPart.Leg;
                SpawnBody( ( ) =>
                {
                    OnSpawnedBody( callback );
                } );
            } );
        }
        else
        {
            // Plain items spawn only the body part their layer maps to, for example Head for a
            // beard.
            SpawnBody( ( ) => { OnSpawnedBody( callback ); } );
        }
    }

    private void OnSpawnedBody( Action callback )
    {
        if( NeedsShorts( ) )
        {
            // The default shorts are spawned as an ordinary item by swapping m_Item for a while;
            // the original item is restored in the callback before it is spawned itself.
            BrowseableVariant originalItem = m_Item;
            m_Item = m_DefaultShorts;

            SpawnEquipment( ( ) =>
            {
                m_Item = originalItem;
                OnReadyForEquipment( callback );
            } );
        }
        else
        {
            OnReadyForEquipment( callback );
        }
    }

    private void OnReadyForEquipment( Action callback )
    {
        if( !IsTattoo( ) )
        {
            SpawnEquipment( callback );
        }
        else
        {
            // Tattoos were already applied to the body renderers in SpawnBody, so there is no item
            // model left to spawn.
            callback.AttemptInvoke( );
        }
    }

    private void SpawnSkeleton( RuntimeAnimatorController controller, Action callback )
    {
        if( m_Skeleton != null )
        {
            // A skeleton that survived ClearEquipment is reused, and only its animator controller
            // is replaced.
            m_Animator.runtimeAnimatorController = controller;
            callback.AttemptInvoke( );
        }
        else
        {
            // For body id b1 this loads equipment/models/skeleton_b1.fbx from bundle
            // equipment/models/b1.
            string skeletonName = "equipment/models/skeleton_" + m_BodyId + ".fbx";

            Assets.LoadAsset<GameObject>( this, ModelRoot + m_BodyId, skeletonName, ( skeleton ) =>
            {
                m_Skeleton = Utilities.Clone( skeleton );
                // Parented with worldPositionStays false and then zeroed, so the skeleton sits
                // exactly on this object's origin.
                m_Skeleton.transform.SetParent( m_Parent, false );

                m_Skeleton.transform.localRotation = Quaternion.identity;
                m_Skeleton.transform.localPosition = Vector3.zero;

                m_Animator = m_Skeleton.GetComponent<Animator>( );

                if( m_Animator == null )
                {
                    Debug.LogWarning( "No animator on skeleton, adding one!", m_Skeleton );
                    // A missing Animator is added rather than failing, because the caller's
                    // callback expects a non-null one.
                    m_Animator = m_Skeleton.AddComponent<Animator>( );
                }

                m_Animator.runtimeAnimatorController = controller;
                callback.AttemptInvoke( );
            }, true );
        }
    }

    private void SpawnBody( Action callback )
    {
        // Example: a LegOuter item of type T on body b1 gives the model name Leg_<shorts
        // type>_T_b1 and the material name <skin id>_b1; SpawnModel lowercases both.
        string materialBundle = m_SkinId + "_";
        string modelBundle = m_BodyPart + "_";
        // applyPartId stays empty for any other body part, so the model bundle becomes
        // equipment/models/ itself.
        string applyPartId = string.Empty;

        if( m_BodyPart == BodyPart.Head )
        {
            materialBundle += m_HeadId;
            modelBundle += m_HeadId;
            applyPartId = m_HeadId;
        }
        else if( m_BodyPart == BodyPart.Torso || m_BodyPart == BodyPart.Leg )
        {
            if( NeedsShorts( ) )
            {
                // get shorts for underneath
                modelBundle += m_DefaultShorts.Equipment.Type + "_";
            }

            // adding on equipment type id for model
            if( ShouldAppendEquipmentType( ) )
            {
                modelBundle += m_Item.Equipment.Type + "_";
            }

            materialBundle += m_BodyId;
            modelBundle += m_BodyId;
            applyPartId = m_BodyId;
        }

        // Argument order follows SpawnModel's parameters: the part id is the model bundle, the
        // built string is the model name, the skin colour is the material bundle and
        // materialBundle is the material name.
        SpawnModel( applyPartId, modelBundle, m_SkinColour, materialBundle, ( model )=>
        {
            // A failed model load skips the tattoo, the eyes and switcher registration, but still
            // continues the chain.
            if( model == null )
            {
                callback.AttemptInvoke( );
                return;
            }

            // The model is registered only after both the tattoo step and the eye step report;
            // each branch increments once whether or not it does any work.
            Task task = new Task( 2, ( ) =>
            {
                AddToSwitcher( model );
                callback.AttemptInvoke( );
            } );

            // Apply tattoo or increment the task
            if( IsTattoo( ) )
            {
                ApplyTattoo( model, task.Increment );
            }
            else
            {
                task.Increment( );
            }

            // Load and apply eyes or increment the task
            if( m_BodyPart == BodyPart.Head )
            {
                // Both eye materials must load before the head counts as done; the teeth,
                // mouthguard and tongue are hidden at once and are not waited on.
                Task eyeTask = new Task( 2, task.Increment );

                LoadAndAssignMaterial( model, "eyes", "eyes", "eyel", eyeTask.Increment );
                LoadAndAssignMaterial( model, "eyes", "eyes", "eyer", eyeTask.Increment );
                FindAndDisable( model, "lower_teeth" );
                FindAndDisable( model, "mouthguard" );
                FindAndDisable( model, "tongue" );
            }
            else
            {
                task.Increment( );
            }
        } );
    }

    private void SpawnModel( string modelBundle, string modelName, string materialBundle, string materialName, Action<GameObject> callback )
    {
        // Only the names are lowercased here; LoadMaterial lowercases its bundle itself, while the
        // model bundle is passed on as given.
        materialName = materialName.ToLower( );
        modelName = modelName.ToLower( );

        LoadModel( modelName, modelBundle, ( model ) =>
        {
            // Load Inside material
            if( model != null && m_BodyPart != BodyPart.Head )
            {
                // Every non-head model gets a black backface copy, and that copy is registered
                // before the outer model, whose registration waits for its material.
                SpawnInsideModel( model );
            }

            // The material step runs even when the model is null, and the callback then receives
            // that null model.
            LoadAndAssignMaterial( model, materialBundle, materialName, modelName, ( ) =>
            {
                callback.AttemptInvoke( model );
            } );
        } );
    }

    private void SpawnEquipment( Action callback )
    {
        string equipmentModelSuffix = GetEquipmentModelSuffix( );
        // Example: type T on body b1 loads model T_b1 from bundle b1; a beard uses the head id
        // instead of the body id.
        string equipmentModelName = m_Item.Equipment.Type + "_" + equipmentModelSuffix;

        string materialName = GetEquipmentMaterialName( );

        SpawnModel( equipmentModelSuffix, equipmentModelName, m_Item.Id, materialName, ( model ) =>
        {
            AddToSwitcher( model );
            callback.AttemptInvoke( );
        } );
    }

    private void ApplyTattoo( GameObject model, Action callback )
    {
        LoadMaterial( m_Item.Id, m_Item.Id + "_" + m_BodyId, ( material ) =>
        {
            // The tattoo texture goes into the renderer named like the model itself;
            // renderer.material gives that renderer its own instance, so the skin material asset
            // is left unchanged.
            SkinnedMeshRenderer renderer = model.transform.FindComponent<SkinnedMeshRenderer>( model.name );
            renderer.material.SetTexture( "_Tattoo", material.mainTexture );

            callback.AttemptInvoke( );
        } );
    }

    private void FindAndDisable( GameObject model, string rendererName )
    {
        // Missing optional parts such as a mouthguard are simply ignored.
        Transform t = model.transform.FindChild( rendererName );

        if( t != null )
        {
            t.SetActive( false );
        }
    }

    private void LoadModel( string modelName, string bundle, Action<GameObject> callback )
    {
        // The load both reads and writes ModelRoot: the bundle is ModelRoot plus bundle, and the
        // asset path is ModelRoot plus the model name plus .fbx.
        Assets.LoadAsset<GameObject>( this, ModelRoot + bundle, ModelRoot + modelName + ".fbx", ( loaded ) =>
        {
            if( loaded != null )
            {
                // Applied to the loaded source asset, not the clone handed to the callback. If the
                // load fails the callback gets null, so the build chain still finishes.
                loaded.hideFlags = HideFlags.HideAndDontSave;
                callback.AttemptInvoke( Utilities.Clone( loaded ) );
            }
            else
            {
                Debug.LogError( "No Model for : " + modelName );
                callback.AttemptInvoke( null );
            }
        }, true );
    }

    private void LoadMaterial( string bundle, string materialName, Action<Material> callback )
    {
        Assets.LoadAsset<Material>( this, AssetRoot + bundle.ToLower( ), MaterialRoot + materialName.ToLower( ) + ".mat", callback, true );
    }

    private void LoadAndAssignMaterial( GameObject model, string bundle, string materialName, string rendererName, Action callback )
    {
        LoadMaterial( bundle, materialName, ( material ) =>
        {
            if( material != null )
            {
                // The material's shader is replaced with whatever Shader.Find returns for the same
                // name before the material is assigned.
                material.shader = Shader.Find( material.shader.name );

                if( model != null )
                {
                    SkinnedMeshRenderer renderer = model.transform.FindComponent<SkinnedMeshRenderer>( rendererName );

                    if( renderer != null )
                    {
                        renderer.material = material;
                    }
                    else
                    {
                        Debug.LogError( "Missing renderer : " + rendererName + " on model : " + model.name + " for material : " + materialName );
                    }
                }
            }
            else
            {
                Debug.LogError( "No Material: " + materialName + " Bundle : " + bundle );
            }

            // The callback runs on every path, including a missing material, model or renderer, so
            // one failed asset never stalls the build chain.
            callback.AttemptInvoke( );
        } );
    }

    private void SpawnInsideModel( GameObject originalModel )
    {
        // The whole model is cloned, but only the renderer named after the original gets the
        // backface shader, black colour and _inside suffix.
        GameObject model = Utilities.Clone( originalModel );

        string rendererName = originalModel.name;
        SkinnedMeshRenderer renderer = model.transform.FindComponent<SkinnedMeshRenderer>( rendererName );

        if( renderer != null )
        {
            renderer.material.shader = Shader.Find( "360/Vertex/Backface" );
            renderer.material.color = Color.black;
            renderer.name += "_inside";

            AddToSwitcher( model );
        }
        else
        {
            Debug.Log( "Could not find SkinnedMeshRenderer (" + rendererName + ") on " + model.name + "\n", model );
        }
    }

    private void AddToSwitcher( GameObject model )
    {
        if( model != null )
        {
            model.SetLayerRecursively( gameObject.layer );
            // Each model is registered under the current m_BodyPart, so a body tattoo registers
            // Torso and then Leg, while other items use their layer's part.
            m_Switcher.AddEquipment( model, m_BodyPart, m_Skeleton.transform );
        }
    }

    private BodyPart GetBodyPart( )
    {
        EquipmentLayer layer = m_Item.Equipment.Layer;

        if( !IsTattoo( ) )
        {
            return layer.GetBodyPart( );
        }
        else
        {
            if( layer == EquipmentLayer.FaceTattoo )
            {
                return BodyPart.Head;
            }
            else if( layer == EquipmentLayer.BodyTattoo )
            {
                return BodyPart.Torso;
            }
            else
            {
                throw new ArgumentException( m_Item.Id + " is a tattoo but neither face nor body tattoo\n" );
            }
        }
    }

    private string GetEquipmentModelSuffix( )
    {
        if( m_Item.Equipment.Layer == EquipmentLayer.Beard )
        {
            return m_HeadId;
        }
        else
        {
            return m_BodyId;
        }
    }

    private string GetEquipmentMaterialName( )
    {
        // Example: item e5 on the Beard layer gives e5; item e7 of an unlisted type on body b1
        // gives e7_b1.
        string name = m_Item.Id;

        if( NonSpecificMaterialLayers.Contains( m_Item.Equipment.Layer ) )
        {
            return name;
        }

        if( NonSpecificMaterialTypes.Contains( m_Item.Equipment.Type ) )
        {
            return name;
        }

        return name + "_" + m_BodyId;
    }

    private bool ShouldAppendEquipmentType( )
    {
        return AffectedModelLayers.Contains( m_Item.Equipment.Layer );
    }

    private bool NeedsShorts( )
    {
        // Only a LegInner item replaces the default shorts; every other leg item, and a body
        // tattoo once m_BodyPart has reached Leg, gets them underneath.
        return m_BodyPart == BodyPart.Leg && !( m_Item.Equipment.Layer == EquipmentLayer.LegInner );
    }

    private bool IsTattoo( )
    {
        return TattooLayers.Contains( m_Item.Equipment.Layer );
    }
}
