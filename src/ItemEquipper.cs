/*
 * Dresses a character rig from a customisation state. It loads a skeleton, skin segments,
 * equipment models, materials, tattoos and a belt through the asynchronous Assets loader, and
 * registers each piece with a ModelSwitcher. Equip clears the previous outfit and hands off to
 * BeginBuild, which spawns or reuses the skeleton and then runs GroupItems. GroupItems sorts
 * visible items by body part and chains counting Task objects, so each stage starts only after the
 * previous stage's loads report back: skin segments, head materials, tattoos, item models, then
 * the belt. The naming helpers build lower-case asset names by joining equipment type names with
 * the body or head id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemEquipper : MonoBehaviour
{
	/// <summary>
	/// ModelRoot serves both as the model bundle prefix and as the .fbx path prefix. AssetRoot only
	/// prefixes bundle names for materials and textures, whose file paths use MaterialRoot or
	/// TextureRoot.
	/// </summary>
	private const string MaterialRoot = "equipment/materials/";
	private const string TextureRoot = "equipment/textures/";
	private const string ModelRoot = "equipment/models/";
	private const string AssetRoot = "equipment/assets/";

	/// <summary>
	/// Holds an empty list for each EquipmentLayer value, created in Awake.
	/// </summary>
	private Dictionary<EquipmentLayer, List<BrowseableVariant>> m_Products;
	private ModelSwitcher m_Switcher;
	private Animator m_Animator;
	private Transform m_Parent;

	/// <summary>
	/// The skeleton clone is kept across Equip calls while the body id stays the same; its Animator
	/// is cached in m_Animator.
	/// </summary>
	private GameObject m_Skeleton;
	/// <summary>
	/// These are the current skin segments. Equip resets them to null, so GroupItems spawns all
	/// three again and later registers them through AddItem.
	/// </summary>
	private GameObject m_Head;
	private GameObject m_Torso;
	private GameObject m_Leg;

	/// <summary>
	/// m_BeltColour is the belt passed to Equip, or the state's own belt colour when None was
	/// passed.
	/// </summary>
	private DisciplineBelt m_BeltColour;
	/// <summary>
	/// This is a new CustomiseState built from the last state passed to BeginBuild; every naming
	/// helper reads it.
	/// </summary>
	private CustomiseState m_State;

	#region Initialisation

	/// <summary>
	/// Reuses an existing ModelSwitcher or adds one, then creates one list per layer value returned
	/// by Utilities.GetValues.
	/// </summary>
	private void Awake() {
		m_Parent = transform;
		m_Switcher = GetComponent<ModelSwitcher>();
		if (m_Switcher == null) {
			m_Switcher = gameObject.AddComponent<ModelSwitcher>();
		}

		m_Products = new Dictionary<EquipmentLayer, List<BrowseableVariant>>();
		List<EquipmentLayer> LayerValues = Utilities.GetValues<EquipmentLayer>();
		for (int i = 0; i < LayerValues.Count; ++i) {
			m_Products.Add(LayerValues[i], new List<BrowseableVariant>());
		}
	}

	#endregion

	/// <summary>
	/// Sets the uniform to be the supplied layer
	/// </summary>
	/// <param name="layer">Layer.</param>
	public void SetLayer(int layer) {
		// Covers everything under this transform, including the skeleton and spawned items. Models
		// spawned later copy the parent's layer in SpawnModel.
		m_Parent.SetLayerRecursively(layer);
	}

	/// <summary>
	/// The wrapper passed to BeginBuild reads m_Animator only when the build finishes, so after a
	/// skeleton respawn the caller receives the new Animator.
	/// </summary>
	public void Equip(RuntimeAnimatorController controller, CustomiseState state, Action<Animator> callback, DisciplineBelt belt = DisciplineBelt.None) {
		// Discontinue any loading tasks being executed on us right now
		Assets.StopLoadingByHost(this);
		m_Switcher.RemoveAllItems();

		List<Transform> children = transform.GetChildren();
		for (int i = 0; i < children.Count; ++i) {
			if (!children[i].name.Contains("skeleton")) {
				Destroy(children[i].gameObject);
				// Unity's Destroy is deferred to the end of the frame, so each child is also
				// unparented at once. This removes it from the hierarchy before the rebuild adds
				// new children.
				children[i].SetParent(null);
			}
		}
		m_Head = null;
		m_Torso = null;
		m_Leg = null;

		// If the model's bodypart id is different, we will need to respawn the skeleton for animator reasons
		if (m_State != null && m_Skeleton != null && m_State.Body.Id != state.Body.Id) {
			Destroy(m_Skeleton);
			// The skeleton is unparented for the same deferred-Destroy reason. Clearing m_Skeleton
			// makes BeginBuild spawn a skeleton for the new body id.
			m_Skeleton.transform.SetParent(null);
			m_Skeleton = null;
		}

		BeginBuild(controller, state,()=>{ callback(m_Animator);}, belt);
	}

	private void BeginBuild(RuntimeAnimatorController controller, CustomiseState state, Action callback, DisciplineBelt belt = DisciplineBelt.None) {
		m_State = new CustomiseState(state);
		// Passing DisciplineBelt.None means "use the state's colour" rather than "no belt".
		if (belt == DisciplineBelt.None) {
			m_BeltColour = m_State.BeltColour;
		} else {
			m_BeltColour = belt;
		}
			
		// Without a skeleton, the item build waits until the skeleton and its Animator exist;
		// otherwise it runs at once on the existing skeleton.
		if (m_Skeleton == null) {
			SpawnSkeleton(controller, ()=>{
				List<BrowseableVariant> visibleItems = GetVisible(m_State.GetCurrentItems());
				GroupItems(visibleItems, callback);});
		} else {
			List<BrowseableVariant> visibleItems = GetVisible(state.GetCurrentItems());
			GroupItems(visibleItems, callback);
		}
	}

	private void SpawnSkeleton(RuntimeAnimatorController controller, Action callback) {
		// For body id b1, this loads equipment/models/skeleton_b1.fbx from the bundle
		// equipment/models/b1.
		string path = ModelRoot + "skeleton_" + m_State.Body.Id + ".fbx";
		Assets.LoadAsset<GameObject>(this, ModelRoot + m_State.Body.Id, path, 
			(GameObject skeleton) => {
				// The clone keeps its local transform under the parent. A missing Animator is
				// added so the controller can always be assigned before the build continues.
				m_Skeleton = Utilities.Clone(skeleton);
				m_Skeleton.transform.SetParent(m_Parent, false);
					
				// get animator
				m_Animator = m_Skeleton.GetComponent<Animator>();
				if(m_Animator == null){
					Debug.LogWarning("No animator on skeleton, adding one!", m_Skeleton);
					m_Animator = m_Skeleton.AddComponent<Animator>();
				}
				m_Animator.runtimeAnimatorController = controller;
				callback.AttemptInvoke();
			}, true);
	}

	private List<BrowseableVariant> GetVisible(List<BrowseableVariant> products) {
		// The types returned by Stock.GetVisible are treated as the ones to drop; the kept items
		// stay in their original order.
		List<EquipmentType> hidden = Data.Instance.Stock.GetVisible(products, m_State.Body.Id);
		List<BrowseableVariant> visible = new List<BrowseableVariant>();
		for (int i = 0; i < products.Count; ++i) {
			if (!hidden.Contains(products[i].Equipment.Type)) {
				visible.Add(products[i]);
			}
		}
		return visible;
	}


	/// <summary>
	/// Each Task is built with a count equal to the number of Increment calls wired to it, and
	/// every load callback below increments once. Even the failure paths in AssignMaterial,
	/// AssignTattoo and AssignBelt call back, so a failed load still advances its stage.
	/// </summary>
	private void GroupItems(List<BrowseableVariant> items, Action callback) {
		// Separate all items into their respective layers
		Dictionary<BodyPart, List<BrowseableVariant>> products = new Dictionary<BodyPart, List<BrowseableVariant>>();
		// Creating one list per BodyPart value lets the code below index products directly. This
		// includes BodyPart.None, where the tattoo and mouthguard items are searched for.
		List<BodyPart> part = Utilities.GetValues<BodyPart>();
		for (int p = 0; p < part.Count; ++p) {
			products.Add(part[p], new List<BrowseableVariant>());
		}

		for (int i = 0; i < items.Count; ++i) {
			BodyPart part2 = items[i].Equipment.Layer.GetBodyPart();
			products[part2].Add(items[i]);
		}

		// Separate tasks for each body part, we will call our callback when all the loading in each has completed
		Task bodyTask = new Task(3, ()=> {

			// Materials
			Task materialsTask = new Task(3, ()=> {
				// Attach the body segments to the skeleton
				AddItem(m_Head, BodyPart.Head, EquipmentLayer.Face);
				// Skin segments are registered with the switcher before tattoos are applied,
				// because ApplyTattoo finds the skin objects through m_Switcher.Equipped.
				AddItem(m_Torso, BodyPart.Torso, EquipmentLayer.TorsoInner);
				AddItem(m_Leg, BodyPart.Leg, EquipmentLayer.LegInner);

				// noMaterialTask needs one increment per tattoo item. ApplyTattoo reports once for
				// each BodyTattoo or FaceTattoo in the None list, including when the tattoo
				// material fails to load.
				int noMaterialCount = 0;
				for(int i = 0; i < products[BodyPart.None].Count; ++i) {
					if (products[BodyPart.None][i].Equipment.Layer == EquipmentLayer.BodyTattoo) {
						noMaterialCount++;
					} else if (products[BodyPart.None][i].Equipment.Layer == EquipmentLayer.FaceTattoo) {
						noMaterialCount++;
					}
				}

				Task noMaterialTask = new Task(noMaterialCount, ()=>{	
					// Run through each item and assign a material accordingly
					List<ItemMaterialGrabber> ModelsToMaterial = new List<ItemMaterialGrabber>();
					// ModelsToMaterial and SortedMaterialFiles are appended in the same head,
					// torso, leg order, with one entry per item. Index i in one therefore pairs
					// with index i in the other.
					List<string> SortedMaterialFiles = new List<string>();

					ModelsToMaterial.AddRange(GetHeadFiles(products[BodyPart.Head]));
					SortedMaterialFiles.AddRange(GetMaterialFiles(products[BodyPart.Head]));

					ModelsToMaterial.AddRange(GetTorsoFiles(products[BodyPart.Torso]));
					SortedMaterialFiles.AddRange(GetMaterialFiles(products[BodyPart.Torso]));

					ModelsToMaterial.AddRange(GetLegFiles(products[BodyPart.Leg]));
					SortedMaterialFiles.AddRange(GetMaterialFiles(products[BodyPart.Leg]));
						
					// Run through and equip each item
					List<Tuple<GameObject, BodyPart, EquipmentLayer>> models = new List<Tuple<GameObject, BodyPart, EquipmentLayer>>();

					// models fills in load-completion order, so switcher registration order can
					// differ from request order. The belt runs last because ApplyBelt looks up the
					// gi belt objects in m_Switcher.Equipped.
					Task equipmentTask = new Task(ModelsToMaterial.Count, ()=> {
						for( int i = 0; i < models.Count; ++i) {
							AddItem(models[i].A, models[i].B, models[i].C);
						}

						Task slotTask = new Task(1, callback);
						// Apply belt afterwards
						ApplyBelt(products, slotTask.Increment);

					});
					for( int i = 0; i < ModelsToMaterial.Count; ++i) {
						string model = ModelsToMaterial[i].ModelName;
						// part2 and product are declared inside the loop body, so each load
						// callback captures its own values.
						BodyPart part2 = ModelsToMaterial[i].Part;
						var product = ModelsToMaterial[i].Product;

						// The bundle comes from the head id when IsHead is true, and from the body
						// id otherwise.
						string bodyId = ModelsToMaterial[i].IsHead() ? m_State.Head.Id : m_State.Body.Id;
						SpawnBodySegment(model, bodyId, product.Id, SortedMaterialFiles[i], model, (GameObject obj) => { 
							models.Add(Tuple.Create(obj, part2, product.Equipment.Layer));
							equipmentTask.Increment(); 
						});
					}
				});

				// Apply tattoos before the items are spawned
				ApplyTattoo(products, noMaterialTask.Increment);
			});

			// Head
			if (m_Head != null) {
				// Both eyes use the eyes material from the eyes bundle, applied to the renderers
				// eyel and eyer. The mouthguard supplies the third increment.
				AssignMaterial(m_Head, "eyes", "eyes", "eyel", materialsTask.Increment);
				AssignMaterial(m_Head, "eyes", "eyes", "eyer", materialsTask.Increment);
				ApplyMouthguard(products, m_Head, m_State.Head.Id, m_State.Body.Id, materialsTask.Increment);
			} else {
				// With no head, three direct increments keep materialsTask's count of three
				// satisfied.
				materialsTask.Increment();
				materialsTask.Increment();
				materialsTask.Increment();
			}
		});

		// Skin
		string color = m_State.SkinColour.PrimaryColour.ToString().ToLower();

		// Head
		if (m_Head == null) {
			// The lower-cased skin colour name is the bundle for every segment. The material name
			// joins the skin colour id with the head or body id.
			string path = GetHeadSkin(products[BodyPart.Head]);	
			SpawnBodySegment(path, m_State.Head.Id, color, GetHeadMaterialName(), path, (GameObject model)=> {
				m_Head = model;
				bodyTask.Increment();
			});
		} else {
			bodyTask.Increment();
		}

		// Torso
		if (products[BodyPart.Torso].Count > 0 || m_Torso == null) {
			string path = GetTorsoSkin(products[BodyPart.Torso]);			
			SpawnBodySegment(path, m_State.Body.Id, color, GetBodyMaterialName(), path, (GameObject model)=> {
				m_Torso = model;
				bodyTask.Increment();
			});
		} else {
			bodyTask.Increment();
		}

		// Leg
		if (products[BodyPart.Leg].Count > 0 || m_Leg == null) {
			string path = GetLegSkin(products[BodyPart.Leg]);		
			SpawnBodySegment(path, m_State.Body.Id, color, GetBodyMaterialName(), path, (GameObject model)=> {
				m_Leg = model;
				bodyTask.Increment();
			});
		} else {
			bodyTask.Increment();
		}
	}

	/// <summary>
	/// The material is applied to the child renderer named rendererName. The callback receives the
	/// model after that step, or null if the model failed to load, since AssignMaterial skips a
	/// null model but still calls back.
	/// </summary>
	private void SpawnBodySegment(string modelName, string part, string bundle, string materialName, string rendererName, Action<GameObject> callback) {
		// Model is whatever type of skin. Material is also skin
		// Renderer is the name of the object the material will be applied to, so the subset
		SpawnModel(modelName, part, (GameObject model) => {
			AssignMaterial(model, bundle, materialName, rendererName, () => { callback(model); });
		});
	}

	/// <summary>
	/// Hides the named skinned renderer if it is found, and calls back in every case.
	/// </summary>
	private void FindAndDisable(GameObject model, string rendererName, Action callback) {
		SkinnedMeshRenderer mesh = model.transform.FindComponent<SkinnedMeshRenderer>(rendererName);
		if (mesh != null) {
			mesh.SetActive(false);
		}
		callback.AttemptInvoke();
	}
		
	/// <summary>
	/// Shader.Find with the material's own shader name rebinds it to the runtime shader of that
	/// name. A missing material or renderer is logged, and the callback runs on every path so the
	/// caller's Task count still advances.
	/// </summary>
	private void AssignMaterial(GameObject model, string bundle, string materialName, string rendererName, Action callback) {
		SpawnMaterial(materialName, bundle, (Material material) => {
			if (material != null) {
				material.shader = Shader.Find(material.shader.name);
				if (model != null) {
					SkinnedMeshRenderer mesh = model.transform.FindComponent<SkinnedMeshRenderer>(rendererName);
					if (mesh != null) {
						mesh.material = material;
					} else {
						Debug.LogError("Missing renderer : " + rendererName + " on model : " + model.name + " for material : " + materialName);
					}
				}
			} else {
				Debug.LogError("No Material: " + materialName + " Bundle : " + bundle);
			}
			callback.AttemptInvoke();
		});
	}

#region Loaders 
	private void SpawnModel(string fileName, string part, Action<GameObject> callback) {
		// The clone takes this object's layer and keeps its world position when parented. A
		// missing asset is logged and null is passed on.
		Assets.LoadAsset<GameObject>(this, ModelRoot + part, ModelRoot + fileName + ".fbx", (GameObject loaded) => { 
			if (loaded != null) {
				loaded.hideFlags = HideFlags.HideAndDontSave;
				GameObject model = Utilities.Clone(loaded);
				model.SetLayerRecursively(m_Parent.gameObject.layer);
				model.transform.SetParent(m_Parent, true);
				callback(model);
			} else {
				Debug.LogError("No Model for : " + fileName);
				callback(null);
			}
		}, true);
	}

	private void SpawnMaterial(string materialName, string bundle, Action<Material> callback) {
		// For bundle eyes and name eyes, this loads equipment/materials/eyes.mat from the bundle
		// equipment/assets/eyes.
		Assets.LoadAsset<Material>(this, AssetRoot + bundle, MaterialRoot + materialName + ".mat", callback, true);
	}

	private void SpawnTexture(string textureName, string bundle, Action<Texture2D> callback) {
		Assets.LoadAsset<Texture2D>(this, AssetRoot + bundle, TextureRoot + textureName + ".png", callback, true);
	}
#endregion

	/// <summary>
	/// Null models from failed loads are skipped. m_Skeleton must already exist, which the
	/// skeleton-first order in BeginBuild provides.
	/// </summary>
	private void AddItem(GameObject model, BodyPart part, EquipmentLayer layer) {
		if (model != null) {
			m_Switcher.AddEquipment(model, part, m_Skeleton.transform, layer);
		}
	}

	private List<string> GetMaterialFiles(List<BrowseableVariant> items) {
		List<string> file = new List<string>();
		for (int i = 0; i < items.Count; ++i) {
			file.Add(GetMaterialFile(items[i]));
		}
		return file;
	}

	/// <summary>
	/// Builds the lower-cased item id plus the body id, e.g. cap01_b1 for id Cap01 on body b1.
	/// Types that CheckForNoneMaterial matches keep the id alone.
	/// </summary>
	private string GetMaterialFile(BrowseableVariant item) {
		string name = item.Id;

		// Certain items do not use the body type in their name
		if (!CheckForNoneMaterial(item)) {
			name += "_" + m_State.Body.Id;
		}

		return name.ToLower();
	}

	/// <summary>
	/// Returns true for the Beard and Hair layers and for the listed types; their material files
	/// carry no body id.
	/// </summary>
	private bool CheckForNoneMaterial(BrowseableVariant item) {
		// Hairs
		if (item.Equipment.Layer == EquipmentLayer.Beard || 
			item.Equipment.Layer == EquipmentLayer.Hair) {
			return true;
		}
		if (item.Equipment.Type == EquipmentType.Daredevil ||
			item.Equipment.Type == EquipmentType.Beret ||
			item.Equipment.Type == EquipmentType.Bandana ||
			item.Equipment.Type == EquipmentType.ArmWraps ||
			item.Equipment.Type == EquipmentType.ThaiWraps ||
			item.Equipment.Type == EquipmentType.HockeyMask ||
			item.Equipment.Type == EquipmentType.Necker ||
			item.Equipment.Type == EquipmentType.BlindFold ||
			item.Equipment.Type == EquipmentType.Glasses ||
			item.Equipment.Type == EquipmentType.Shades ||
			item.Equipment.Type == EquipmentType.Goggles) {
			return true;
		}
		return false;
	}

	#region Part materials name checks

	/// <summary>
	/// Produces one grabber per item, named type_id. Hair adds the Hat item's type when one is
	/// present, Beard uses the head id, and all other items use the body id.
	/// </summary>
	private List<ItemMaterialGrabber> GetHeadFiles(List<BrowseableVariant> items) {
		List<ItemMaterialGrabber> file = new List<ItemMaterialGrabber>();
		for (int i = 0; i < items.Count; ++i) {
			BrowseableVariant item = items[i];
			string name = item.Equipment.Type.ToString();

			// Hair file name is dependant on whether or not it has a hat on
			BrowseableVariant additional = items.Find(v=>v.Equipment.Layer == EquipmentLayer.Hat);
			if (item.Equipment.Layer == EquipmentLayer.Hair) {
				name = AddToFileName(name, additional);
			}

			BodyPart bodyType = item.Equipment.Layer.GetBodyPart();
			string id = m_State.Body.Id;
			if (item.Equipment.Layer == EquipmentLayer.Beard) {
				id = m_State.Head.Id;
			}

			file.Add(new ItemMaterialGrabber((name + "_" + id).ToLower(), bodyType, item));
		}
		return file;
	}

	private List<ItemMaterialGrabber> GetTorsoFiles(List<BrowseableVariant> items) {
		List<ItemMaterialGrabber> file = new List<ItemMaterialGrabber>();

		for (int i = 0; i < items.Count; ++i) {
			string name = GetTorsoFile(items[i], items);
			BodyPart part = items[i].Equipment.Layer.GetBodyPart();
			file.Add( new ItemMaterialGrabber(name, part, items[i]));
		}
		return file;
	}

	/// <summary>
	/// TorsoMedium adds the TorsoOuter type, and TorsoInner adds the outer then medium types. For
	/// example, an inner item under only a GiTopSleeved medium becomes innertype_gitopsleeved_b1.
	/// </summary>
	private string GetTorsoFile(BrowseableVariant current, List<BrowseableVariant> items) {
		string name = current.Equipment.Type.ToString();

		BrowseableVariant outer = items.Find(v => v.Equipment.Layer == EquipmentLayer.TorsoOuter);
		BrowseableVariant medium = items.Find(v => v.Equipment.Layer == EquipmentLayer.TorsoMedium);

		if (current.Equipment.Layer == EquipmentLayer.TorsoMedium) {
			name = AddToFileName(name, outer);
		} else if (current.Equipment.Layer == EquipmentLayer.TorsoInner) {
			name = AddToFileName(name, outer, medium);
		}

		return (name + "_" + m_State.Body.Id).ToLower();
	}

	/// <summary>
	/// The outer and ankle-armour lookups scan the whole leg list for each item. The type lists are
	/// rebuilt on every pass.
	/// </summary>
	private List<ItemMaterialGrabber> GetLegFiles(List<BrowseableVariant> items) {
		List<ItemMaterialGrabber> file = new List<ItemMaterialGrabber>();
		for (int i = 0; i < items.Count; ++i) {
			BrowseableVariant item = items[i];
			string name = item.Equipment.Type.ToString();

			List<EquipmentType> usesAnkleSupports = new List<EquipmentType>{ EquipmentType.GiPants, EquipmentType.KickboxingPants};
			List<EquipmentType> usesAnkleArmour = new List<EquipmentType>{ EquipmentType.GiPants, EquipmentType.KickboxingPants};
			List<EquipmentType> usesKneeSupports = new List<EquipmentType>{ EquipmentType.BoardShorts};

			BrowseableVariant outer = items.Find(v => v.Equipment.Layer == EquipmentLayer.LegOuter);
			BrowseableVariant ankleArmour = items.Find(v => v.Equipment.Layer == EquipmentLayer.AnkleArmour);

			// Leg outer depends on what anklearmour is 
			if (item.Equipment.Layer == EquipmentLayer.LegOuter && usesAnkleArmour.Contains(item.Equipment.Type)) {
				name = AddToFileName(name, ankleArmour);
			}

			// leg inner depends on what leg outer and anklearmour is
			if (item.Equipment.Layer == EquipmentLayer.LegInner) {
				if (usesAnkleArmour.Contains(item.Equipment.Type)) {
					name = AddToFileName(name, ankleArmour);
				} else {
					name = AddToFileName(name, outer); 
				}
			}

			// Knee supports depend on what leg is below it for some weird reason
			if (item.Equipment.Layer == EquipmentLayer.KneeSupports && outer != null && usesKneeSupports.Contains(outer.Equipment.Type)) {
				name = AddToFileName(name, outer);
			}

			// Ankle supports depend on what leg is below it
			if (item.Equipment.Layer == EquipmentLayer.AnkleSupports && outer != null && usesAnkleSupports.Contains(outer.Equipment.Type)) {
				name = AddToFileName(name, outer);
			}

			BodyPart body = item.Equipment.Layer.GetBodyPart();
			file.Add( new ItemMaterialGrabber((name + "_" + m_State.Body.Id).ToLower(), body, item));
		}
		return file;
	}

	/// <summary>
	/// The material is named item id plus body id, and its bundle is the item id. The tattoo is
	/// that material's main texture, written onto the skin object found in Equipped whose name
	/// equals the skin file name.
	/// </summary>
	private void ApplyTattoo(Dictionary<BodyPart, List<BrowseableVariant>> items, Action callback) {

		List<BrowseableVariant> noneBody = items[BodyPart.None];
		for (int i = 0; i < noneBody.Count; ++i) {
			if (noneBody[i].Equipment.Layer == EquipmentLayer.BodyTattoo) {
				// Bodytattoo Material
				SpawnMaterial(noneBody[i].Id + "_" + m_State.Body.Id, noneBody[i].Id, (Material arg)=> {
					if (arg != null) {
						// Dual tattoos for torso and leg
						Task addTattooTask = new Task(2, callback);

						string torsoSkin = GetTorsoSkin(items[BodyPart.Torso]);
						string legSkin = GetLegSkin(items[BodyPart.Leg]);

						// Tattoo texture 
						Texture tattooTexture = arg.mainTexture;

						AssignTattoo(m_Switcher.Equipped[BodyPart.Torso].Find(obj=>obj.name == torsoSkin), tattooTexture, addTattooTask.Increment);
						AssignTattoo(m_Switcher.Equipped[BodyPart.Leg].Find(obj=>obj.name == legSkin), tattooTexture, addTattooTask.Increment);
					} else {
						callback.AttemptInvoke();
					}
				});
			} else if (noneBody[i].Equipment.Layer == EquipmentLayer.FaceTattoo) {
				// Facetattoo Material
				SpawnMaterial(noneBody[i].Id + "_" + m_State.Body.Id, noneBody[i].Id, (Material arg)=> {
					if (arg == null) {
						callback.AttemptInvoke();
						return;
					}
					string headSkin = GetHeadSkin(items[BodyPart.Head]);
					// Tattoo texture 
					Texture tattooTexture = arg.mainTexture;
					AssignTattoo(m_Switcher.Equipped[BodyPart.Head].Find(obj=>obj.name == headSkin), tattooTexture, callback);
				});
			}
		}
	}

	/// <summary>
	/// Sets _Tattoo on the material of the first skinned renderer under obj. A missing skin object
	/// is skipped, but the callback still runs.
	/// </summary>
	private void AssignTattoo(GameObject obj, Texture texture, Action callback) {
		if (obj != null) {
			Material bodyMat = obj.GetComponentInChildren<SkinnedMeshRenderer>().material;
			bodyMat.SetTexture("_Tattoo", texture);
		}
		callback.AttemptInvoke();
	}

	/// <summary>
	/// When a MouthGuard item is equipped, its id is used as both material and bundle; otherwise
	/// the default mouthguard names are used. Either way, the material goes on the head renderer
	/// named mouthguard.
	/// </summary>
	private void ApplyMouthguard(Dictionary<BodyPart, List<BrowseableVariant>> items, GameObject head, string headID, string bodyID, Action callback) {
		List<BrowseableVariant> none = items[BodyPart.None];
		BrowseableVariant mouthguard = none.Find(v => v.Equipment.Layer == EquipmentLayer.MouthGuard);
		string bundle = "mouthguard";
		string materialName = "mouthguard";
		if (mouthguard != null) {
			bundle = mouthguard.Id;
			materialName = mouthguard.Id;
		}
		AssignMaterial(m_Head, materialName, bundle, "mouthguard", callback);
	}
		
	private void ApplyBelt(Dictionary<BodyPart, List<BrowseableVariant>> items, Action callback) {

		bool hasBelt = false;
		bool hasLegBelt = false;
		// The belt material and bundle are both belt_ plus the lower-cased colour name, e.g.
		// belt_black for Black.
		string materialName = "belt_" + m_BeltColour.ToString().ToLower();

		for (int i = 0; i < items[BodyPart.Torso].Count; ++i) {
			var v = items[BodyPart.Torso][i];
			// A gi top carries the belt on gibelttop_ plus the body id and hides the pants belt
			// object. hasLegBelt then skips the pants pass below.
			if (v.Equipment.Type == EquipmentType.GiTopSleeved || v.Equipment.Type == EquipmentType.GiTopSleeveless) {
				hasBelt = true;

				// Spawn belt, on upper body belt
				string torsoBeltPath = "gibelttop_" + m_State.Body.Id;
				GameObject beltTop = m_Switcher.Equipped[BodyPart.Torso].Find(obj => obj.name == torsoBeltPath);
				SpawnMaterial(materialName, materialName, (Material arg) => {
					AssignBelt(beltTop, arg, callback);
				});
					
				string legBeltPath = "gibeltpants_" + m_State.Body.Id;
				GameObject beltPants = m_Switcher.Equipped[BodyPart.Leg].Find(obj => obj.name == legBeltPath);
				if (beltPants != null) {
					beltPants.SetActive(false);
				}
				hasLegBelt = true; 
			}	
		}
		// Apply belt to pants if no gi top exists
		if (!hasLegBelt) {
			for (int i = 0; i < items[BodyPart.Leg].Count; ++i) {
				var v = items[BodyPart.Leg][i];
				if (v.Equipment.Type == EquipmentType.GiPants) {
					hasBelt = true;

					string beltPath = "gibeltpants_" + m_State.Body.Id;
					GameObject beltPants = m_Switcher.Equipped[BodyPart.Leg].Find(obj => obj.name == beltPath);
					SpawnMaterial(materialName, materialName, (Material arg) => {
						AssignBelt(beltPants, arg, callback);
					});
				}	
			}
		}

		// Without a gi top or gi pants, the callback fires once here; otherwise AssignBelt calls
		// it.
		if (!hasBelt) {
			callback.AttemptInvoke();
		} 
	}

	/// <summary>
	/// Logs a missing object or material, and calls back on every path so slotTask can complete.
	/// </summary>
	private void AssignBelt(GameObject obj, Material material, Action callback) {
		if (obj != null && material != null) {
			material.shader = Shader.Find(material.shader.name);
			obj.GetComponent<SkinnedMeshRenderer>().material = material;
		} else {
			Debug.LogError("Something was missing with belts: obj - " + obj + ", material - " + material);
		}
		callback.AttemptInvoke();
	}

	#endregion
	#region Naming

	/// <summary>
	/// Head skins carry no item types, e.g. head_h1 for head id h1.
	/// </summary>
	private string GetHeadSkin(List<BrowseableVariant> items) {
		return (AddToFileName("Head") + "_" + m_State.Head.Id).ToLower();
	}

	private string GetTorsoSkin(List<BrowseableVariant> items) {
		BrowseableVariant outer = items.Find(v => v.Equipment.Layer == EquipmentLayer.TorsoOuter);
		BrowseableVariant medium = items.Find(v => v.Equipment.Layer == EquipmentLayer.TorsoMedium);
		BrowseableVariant inner = items.Find(v => v.Equipment.Layer == EquipmentLayer.TorsoInner);
		return (AddToFileName("Torso", outer, medium, inner) + "_" + m_State.Body.Id).ToLower();
	}

	/// <summary>
	/// Leg types are appended in outer, inner, knee, ankle order, e.g. leg_gipants_b1 for only
	/// GiPants outer on body b1.
	/// </summary>
	private string GetLegSkin(List<BrowseableVariant> items) {
		BrowseableVariant outer = items.Find(v => v.Equipment.Layer == EquipmentLayer.LegOuter);
		BrowseableVariant inner = items.Find(v => v.Equipment.Layer == EquipmentLayer.LegInner);
		BrowseableVariant knee = items.Find(v => v.Equipment.Layer == EquipmentLayer.KneeSupports);
		BrowseableVariant ankle = items.Find(v => v.Equipment.Layer == EquipmentLayer.AnkleSupports);
		return (AddToFileName("Leg", outer, inner, knee, ankle) + "_" + m_State.Body.Id).ToLower();
	}

	/// <summary>
	/// For skin colour id s2 and body b1, this returns s2_b1; GetHeadMaterialName uses the head id
	/// instead.
	/// </summary>
	private string GetBodyMaterialName() {
		return m_State.SkinColour.Id + "_" + m_State.Body.Id;
	}

	private string GetHeadMaterialName() {
		return m_State.SkinColour.Id + "_" + m_State.Head.Id;
	}
		
	/// <summary>
	/// Appends _TypeName for each non-null item in argument order, so absent layers leave no gap.
	/// For example, ("Leg", null, inner) gives Leg_ followed by the inner item's type name.
	/// </summary>
	private string AddToFileName(string text, params BrowseableVariant[] items) {
		string name = text;
		for (int i = 0; i < items.Length; ++i) {
			if (items[i] != null) {
				name += "_" + items[i].Equipment.Type.ToString();
			}
		}
		return name;
	}
	#endregion
}
