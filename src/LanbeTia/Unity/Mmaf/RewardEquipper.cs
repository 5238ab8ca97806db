/*
 * Builds one character model that wears a single equipment variant by chaining asynchronous asset
 * loads through callbacks. Equip cancels loads still hosted by this component and clears earlier
 * pieces. It then runs the skeleton, the body part, the optional default shorts and finally the
 * item, each step starting the next when its load completes. The item being built lives in m_Item,
 * which is swapped to the default shorts for one step, so later steps read whichever item is
 * current at that moment. Every loaded piece is registered with the ModelSwitcher against the
 * cached skeleton bones.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Sets up or modifies characters to wear all reward equipment
	/// </summary>
	[RequireComponent( typeof( ModelSwitcher ) )]
	public class RewardEquipper : MonoBehaviour
	{
		private const string MaterialRoot = "equipment/materials/";
		private const string TextureRoot = "equipment/textures/";
		private const string ModelRoot = "equipment/models/";
		private const string AssetRoot = "equipment/assets/";
		/// <summary>
		/// Items on these layers, or of the types below, use a material named by the item id alone;
		/// all others get "_" plus the body id appended in GetEquipmentMaterialName.
		/// </summary>
		private static readonly List<EquipmentLayer> NonSpecificMaterialLayers = new List<EquipmentLayer> { EquipmentLayer.Beard, EquipmentLayer.Hair };
		private static readonly List<EquipmentType> NonSpecificMaterialTypes = new List<EquipmentType>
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
			EquipmentType.Monacle,
			EquipmentType.TopHat,
			EquipmentType.Shoes
		};
		/// <summary>
		/// For items on these layers, SpawnBody puts the item's type into the torso or leg model
		/// name, so a body mesh matching that item is loaded.
		/// </summary>
		private static readonly List<EquipmentLayer> AffectedModelLayers = new List<EquipmentLayer>
		{
			EquipmentLayer.TorsoOuter,
			EquipmentLayer.TorsoMedium,
			EquipmentLayer.TorsoInner,
			EquipmentLayer.LegOuter,
			EquipmentLayer.LegInner,
			EquipmentLayer.KneeSupports,
			EquipmentLayer.AnkleSupports
		};
		/// <summary>
		/// Tattoos are not spawned as models of their own; their texture is written into the skin
		/// material of the spawned body parts.
		/// </summary>
		private static readonly List<EquipmentLayer> TattooLayers = new List<EquipmentLayer> { EquipmentLayer.FaceTattoo, EquipmentLayer.BodyTattoo };

		/// <summary>
		/// Filled in Awake from the stock defaults: the first body, its first head, the first
		/// skin's first variation and the "eqp1" variant.
		/// </summary>
		private EquippableVariant m_DefaultShorts;
		private EquippableVariant m_Item;
		private ModelSwitcher m_Switcher;
		private Animator m_Animator;
		private Transform m_Parent;
		/// <summary>
		/// Bone transforms keyed by name, rebuilt whenever a new skeleton loads and handed to the
		/// switcher so pieces can bind to bones; Add throws if two bones share a name.
		/// </summary>
		private Dictionary<string, Transform> m_Skeleton;
		/// <summary>
		/// Stays set once a skeleton has loaded, so later builds reuse it and only replace the
		/// animator controller.
		/// </summary>
		private GameObject m_SkeletonRoot;
		private BodyPart m_BodyPart;
		private string m_SkinColour;
		private string m_SkinId;
		private string m_BodyId;
		private string m_HeadId;

		#region MonoBehaviour

		private void Awake()
		{
			StockData stock = Data.Instance.Stock;
			BodyType body = stock.Bodies[0];
			EquippableVariation skin = stock.Skins[0].Variations[0];
			const string shortsId = "eqp1";
			m_DefaultShorts = stock.GetEquipmentVariant( shortsId );
			m_SkinColour = skin.PrimaryColour.ToString();
			m_SkinId = skin.Id;
			m_HeadId = body.Heads[ 0 ].Id;
			m_BodyId = body.Id;

			m_Parent = transform;
			m_Switcher = GetComponent< ModelSwitcher >();
			m_Skeleton = new Dictionary< string, Transform >( 54 );
		}

		#endregion
		#region Public Methods

		public void SetLayer( int layer )
		{
			m_Parent.SetLayerRecursively( layer );
		}

		/// <summary>
		/// The callback receives the skeleton's Animator only after the whole chain of loads has
		/// finished.
		/// </summary>
		public void Equip( RuntimeAnimatorController controller, EquippableVariant variant, Action< Animator > callback )
		{
			Assets.StopLoadingByHost( this );
			ClearEquipment();
			m_Item = variant;

			m_BodyPart = GetBodyPart();
			BeginBuild( controller, () => callback.AttemptInvoke( m_Animator ) );
		}

		#endregion
		#region Private Methods

		private void ClearEquipment()
		{
			m_Switcher.RemoveAllItems();

			List< Transform > children = transform.GetChildren();
			for ( int i = 0; i < children.Count; ++i )
			{
				// Children whose name contains "skeleton" are kept so that SpawnSkeleton can reuse
				// the cached skeleton root.
				if ( children[ i ].name.Contains( "skeleton" ) )
				{
					continue;
				}

				Destroy( children[ i ].gameObject );
				// Destroy only takes effect at the end of the frame, so the piece is also detached
				// at once to keep it out of the hierarchy during the rebuild.
				children[ i ].SetParent( null );
			}
		}

		private void BeginBuild( RuntimeAnimatorController controller, Action callback )
		{
			SpawnSkeleton( controller, () => OnSpawnedSkeleton( callback ) );
		}

		private void OnSpawnedSkeleton( Action callback )
		{
			// A body tattoo starts as Torso, so both the torso and the leg models are spawned,
			// each getting the tattoo. m_BodyPart is left as Leg, so NeedsShorts is true and the
			// shorts follow. Hands items spawn no body model.
			if ( IsTattoo() && m_BodyPart != BodyPart.Head )
			{
				m_BodyPart = BodyPart.Torso;
				SpawnBody( () =>
				{
					m_BodyPart = BodyPart.Leg;
					SpawnBody( () => OnSpawnedBody( callback ) );
				} );
			}
			else if ( m_Item.Layer == EquipmentLayer.Hands )
			{
				OnSpawnedBody( callback );
			}
			else
			{
				SpawnBody( () => OnSpawnedBody( callback ) );
			}
		}

		private void OnSpawnedBody( Action callback )
		{
			if ( NeedsShorts() )
			{
				// The shorts become the current item only for this spawn, so SpawnEquipment builds
				// its names from them; the real item is restored before its own spawn.
				EquippableVariant originalItem = m_Item;
				m_Item = m_DefaultShorts;
				SpawnEquipment( () =>
				{
					m_Item = originalItem;
					OnReadyForEquipment( callback ) ;
				} );
			}
			else
			{
				OnReadyForEquipment( callback );
			}
		}

		private void OnReadyForEquipment( Action callback )
		{
			if ( !IsTattoo() )
			{
				SpawnEquipment( callback );
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		private void SpawnSkeleton( RuntimeAnimatorController controller, Action callback )
		{
			if ( m_SkeletonRoot != null )
			{
				m_Animator.runtimeAnimatorController = controller;
				callback.AttemptInvoke();

				return;
			}

			// For a body id B this loads the bundle "equipment/models/B" and the asset
			// "equipment/models/skeleton_B.fbx".
			string skeletonName = "skeleton_" + m_BodyId + ".fbx";

			Assets.LoadAsset( this, ModelRoot + m_BodyId, ModelRoot + skeletonName, ( GameObject skeleton ) => 
			{
				m_SkeletonRoot = skeleton.Clone();
				m_SkeletonRoot.transform.SetParent( m_Parent, false );
				m_SkeletonRoot.transform.localRotation = Quaternion.identity;
				m_SkeletonRoot.transform.localPosition = Vector3.zero;

				m_Animator = m_SkeletonRoot.GetComponent< Animator >();
				m_Animator.runtimeAnimatorController = controller;

				m_Skeleton.Clear();
				List< Transform > components = m_SkeletonRoot.GetComponentsInChildren< Transform >().ToList();
				components.ForEach( ( Transform t ) => m_Skeleton.Add( t.name, t ) );

				callback.AttemptInvoke();
			}, true );
		}

		private void SpawnBody( Action callback )
		{
			// For a leg item of type T on LegOuter with body B, the model name is "Leg_" + shorts
			// type + "_T_B" and the material is "skin id_B". Parts other than head, torso and leg
			// keep an empty bundle and names ending in "_".
			string materialName = m_SkinId + "_";
			string modelName = m_BodyPart + "_";
			string modelBundle = string.Empty;

			if ( m_BodyPart == BodyPart.Head )
			{
				materialName += m_HeadId;
				modelName += m_HeadId;
				modelBundle = m_HeadId;
			}
			else if ( m_BodyPart == BodyPart.Torso || m_BodyPart == BodyPart.Leg )
			{
				if ( NeedsShorts() )
				{
					modelName += m_DefaultShorts.Type + "_";
				}

				if ( ShouldAppendEquipmentType() )
				{
					modelName += m_Item.Type + "_";
				}

				materialName += m_BodyId;
				modelName += m_BodyId;
				modelBundle = m_BodyId;
			}

			SpawnModel( modelBundle, modelName, m_SkinColour, materialName, model =>
			{
				// Without a model there is nothing to tattoo or register, but the callback still
				// fires so the chain finishes.
				if ( model == null )
				{
					callback.AttemptInvoke();
					return;
				}

				// The completion waits for two Increment calls: one from the tattoo step and one
				// from the head's eye step. Parts without a tattoo or a head count theirs at once.
				Task task = new Task( 2, () =>
				{
					AddToSwitcher( model );
					callback.AttemptInvoke();

				} );

				if ( IsTattoo() )
				{
					ApplyTattoo( model, task.Increment );
				}
				else
				{
					task.Increment();
				}

				if ( m_BodyPart == BodyPart.Head )
				{
					// Both eyes take the "eyes" material from the "eyes" bundle, on the renderers
					// "eyel" and "eyer"; once both are done they count as a single step of the
					// outer task.
					Task subTask = new Task( 2, task.Increment );
					LoadAndAssignMaterial( model, "eyes", "eyes", "eyel", subTask.Increment );
					LoadAndAssignMaterial( model, "eyes", "eyes", "eyer", subTask.Increment );

					FindAndDisable( model, "lower_teeth" );
					FindAndDisable( model, "mouthguard" );
					FindAndDisable( model, "tongue" );
				}
				else
				{
					task.Increment();
				}
			} );
		}

		private void SpawnModel( string modelBundle, string modelName, string materialBundle, string materialName, Action< GameObject > callback )
		{
			// Lowercased here, so the asset paths and the later check on the item id are both
			// lowercase.
			materialName = materialName.ToLower();
			modelName = modelName.ToLower();

			LoadModel( modelName, modelBundle, ( GameObject model ) =>
			{
				// An inner copy is spawned for every non-head model; for a head it is spawned only
				// when the material name contains the current item's id.
				if ( model != null && ( m_BodyPart != BodyPart.Head || materialName.Contains( m_Item.Id ) ) )
				{
					SpawnInsideModel( model );
				}

				// This runs even when the model is null, so the callback always receives the model
				// or null.
				LoadAndAssignMaterial( model, materialBundle, materialName, modelName, () => callback.AttemptInvoke( model ) );
			} );
		}

		private void SpawnEquipment( Action callback )
		{
			// The bundle is the head id for beards and the body id otherwise, so a beard of type T
			// loads "T_headid".
			string modelSuffix = GetEquipmentModelSuffix();
			string modelName = m_Item.Type + "_" + modelSuffix;

			string materialName = GetEquipmentMaterialName();
			SpawnModel( modelSuffix, modelName, m_Item.Id, materialName, model =>
			{
				if ( model != null )
				{
					AddToSwitcher( model );
				}
				callback.AttemptInvoke();
			} );
		}

		private void ApplyTattoo( GameObject model, Action callback )
		{
			// The tattoo material is "item id_body id", taken from the bundle named after the
			// item. Its main texture goes into the "_Tattoo" slot of the renderer named after the
			// model.
			string materialName = m_Item.Id + "_" + m_BodyId;
			LoadMaterial( m_Item.Id, materialName, ( Material material ) =>
			{
				SkinnedMeshRenderer skin = model.transform.FindComponent< SkinnedMeshRenderer >( model.name );
				skin.material.SetTexture( "_Tattoo", material.mainTexture );
				callback.AttemptInvoke();
			} );
		}

		private void FindAndDisable( GameObject model, string rendererName )
		{
			Transform renderer = model.transform.FindChild( rendererName );
			if ( renderer != null )
			{
				renderer.SetActive( false );
			}
		}

		private void LoadModel( string modelName, string bundle, Action< GameObject > callback )
		{
			Assets.LoadAsset( this, ModelRoot + bundle, ModelRoot + modelName + ".fbx", ( GameObject loaded ) =>
			{
				if ( loaded != null )
				{
					// The loaded source is hidden and left unsaved, and only a clone goes into the
					// scene.
					loaded.hideFlags = HideFlags.HideAndDontSave;
					callback.AttemptInvoke( loaded.Clone() );
				}
				else
				{
					// When the model is missing the callback gets null, so the build chain still
					// finishes without it.
					UnityEngine.Debug.LogError( "No Model for : " + modelName );
					callback.AttemptInvoke( null );
				}
			}, true );
		}

		private void LoadMaterial( string bundle, string materialName, Action< Material > callback )
		{
			// The bundle path sits under the assets root while the asset path sits under the
			// materials root; both names are lowercased.
			Assets.LoadAsset( this, AssetRoot + bundle.ToLower(), MaterialRoot + materialName.ToLower() + ".mat", callback, true );
		}

		private void LoadAndAssignMaterial( GameObject model, string bundle, string materialName, string rendererName, Action callback )
		{
			LoadMaterial( bundle, materialName, ( Material material ) =>
			{
				if ( material != null )
				{
					// The shader is looked up again by its own name, so the material uses the
					// shader instance found by Shader.Find.
					material.shader = Shader.Find( material.shader.name );

					if ( model != null )
					{
						SkinnedMeshRenderer skin = model.transform.FindComponent< SkinnedMeshRenderer >( rendererName );
						if ( skin != null )
						{
							skin.material = material;
						}
						else
						{
							UnityEngine.Debug.LogError( "Missing renderer : " + rendererName + " on model : " + model.name + " for material : " + materialName );
						}
					}
				}
				else
				{
					UnityEngine.Debug.LogError( "No Material: " + materialName + " Bundle : " + bundle );
				}

				callback.AttemptInvoke();
			} );
		}

		private void SpawnInsideModel( GameObject originalModel )
		{
			// The copy's renderer is switched to a shader looked up by name and tinted black,
			// renamed with "_inside", and registered next to the original.
			GameObject model = originalModel.Clone();
			string rendererName = originalModel.name;

			SkinnedMeshRenderer renderer = model.transform.FindComponent< SkinnedMeshRenderer >( rendererName );
			if ( renderer == null )
			{
				UnityEngine.Debug.Log( "Could not find SkinnedMeshRenderer (" + rendererName + ") on " + model.name + "\n", model );
				return;
			}

			renderer.material.shader = Shader.Find( "360/Vertex/Backface" );
			renderer.material.color = Color.black;
			renderer.name += "_inside";
			AddToSwitcher( model );
		}

		private void AddToSwitcher( GameObject model )
		{
			model.SetLayerRecursively( m_Parent.gameObject.layer );
			// Every piece is registered under the current m_BodyPart with EquipmentLayer.None, so
			// the skeleton must already be loaded.
			m_Switcher.AddEquipment( model, m_BodyPart, m_SkeletonRoot.transform, m_Skeleton, EquipmentLayer.None );
		}

		private BodyPart GetBodyPart()
		{
			if ( !IsTattoo() )
			{
				return m_Item.Part;
			}

			if ( m_Item.Layer == EquipmentLayer.FaceTattoo )
			{
				return BodyPart.Head;
			}

			if ( m_Item.Layer == EquipmentLayer.BodyTattoo )
			{
				return BodyPart.Torso;
			}

			// Throws for a tattoo layer other than face or body.
			throw new ArgumentException( m_Item.Id + " is a tattoo but neither face nor body tattoo\n" );
		}

		private string GetEquipmentModelSuffix()
		{
			if ( m_Item.Layer == EquipmentLayer.Beard )
			{
				return m_HeadId;
			}

			return m_BodyId;
		}

		private string GetEquipmentMaterialName()
		{
			string materialName = m_Item.Id;

			if ( NonSpecificMaterialLayers.Contains( m_Item.Layer ) )
			{
				return materialName;
			}

			if ( NonSpecificMaterialTypes.Contains( m_Item.Type ) )
			{
				return materialName;
			}

			return materialName + "_" + m_BodyId;
		}

		private bool ShouldAppendEquipmentType()
		{
			return AffectedModelLayers.Contains( m_Item.Layer );
		}

		private bool NeedsShorts()
		{
			// Leg parts get the default shorts unless the item itself is on the inner leg layer.
			return m_BodyPart == BodyPart.Leg && m_Item.Layer != EquipmentLayer.LegInner;
		}

		private bool IsTattoo()
		{
			return TattooLayers.Contains( m_Item.Layer );
		}

		#endregion
	}
}
