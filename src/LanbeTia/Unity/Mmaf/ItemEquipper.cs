/*
 * Builds an animated character from a CustomiseState by loading a skeleton, skin segments, item
 * models, materials, tattoos and a belt through asynchronous asset loads, then attaching them with
 * a ModelSwitcher. Equip clears the previous build, BeginBuild stores the state and filters its
 * items, and GroupItems chains counted Task steps so that each stage starts only after the loads
 * of the stage before have reported back. File and material names are composed from item type
 * names and from the body, head and skin colour ids. The skeleton and its bone map persist between
 * builds while the body id stays the same, but the skin and item models are rebuilt on each Equip.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;

    public class ItemEquipper : MonoBehaviour
    {
        /// <summary>
        /// Holds one empty list per EquipmentLayer value, created in Awake.
        /// </summary>
        private Dictionary<EquipmentLayer, List<EquippableVariant>> m_Products;
        /// <summary>
        /// Bone transforms of the spawned skeleton, keyed by name. They are handed to the
        /// ModelSwitcher with every added model, and the map is emptied whenever the skeleton is
        /// replaced.
        /// </summary>
        private Dictionary<string, Transform> m_Skeleton;

        /// <summary>
        /// Transform under which the skeleton and every spawned model are parented; Awake sets it
        /// to this object's own transform.
        /// </summary>
        private Transform m_Parent;
        private GameObject m_SkeletonRoot;

        /// <summary>
        /// Skin segments of the current build. The SpawnBodySegment callbacks in GroupItems set
        /// them, and Equip resets them to null. m_Head must be non-null for the eye and mouthguard
        /// materials to be assigned.
        /// </summary>
        private GameObject m_Head;
        private GameObject m_Torso;
        private GameObject m_Leg;

        /// <summary>
        /// Belt colour taken from the state in BeginBuild; ApplyBelt turns it into the material
        /// name.
        /// </summary>
        private DisciplineBelt m_BeltColour;
        /// <summary>
        /// State stored by the last BeginBuild. It is null until the first Equip, and IsSameState
        /// treats that as no match.
        /// </summary>
        private CustomiseState m_State;

        private ModelSwitcher m_Switcher;

        /// <summary>
        /// Animator found on the skeleton root. Equip's callback receives it, so it is only set
        /// once a skeleton has loaded.
        /// </summary>
        private Animator m_Animator;

        /// <summary>
        /// Path prefixes. Models use ModelRoot for both the bundle and the file path, while
        /// materials and textures come from bundles under AssetRoot, with files under MaterialRoot
        /// or TextureRoot.
        /// </summary>
        private const string MaterialRoot = "equipment/materials/";
        private const string TextureRoot = "equipment/textures/";
        private const string ModelRoot = "equipment/models/";
        private const string AssetRoot = "equipment/assets/";

        private void Awake()
        {
            m_Parent = transform;
            m_Switcher = GetComponent<ModelSwitcher>();

            // Every later step calls m_Switcher, so a ModelSwitcher is added when the object has
            // none.
            if(m_Switcher == null)
                m_Switcher = gameObject.AddComponent<ModelSwitcher>();

            m_Products = new Dictionary<EquipmentLayer, List<EquippableVariant>>();

            List<EquipmentLayer> layers = Utilities.GetValues<EquipmentLayer>();

            for(int i = 0; i < layers.Count; i++)
                m_Products.Add(layers[i], new List<EquippableVariant>());

            m_Skeleton = new Dictionary<string, Transform>(54);
        }

        public bool IsSameState(CustomiseState state)
        {
            // A missing stored state, as before the first Equip, or a null argument returns false,
            // reporting the states as different.
            if(m_State == null || state == null)
                return false;

            return m_State.Matches(state);
        }

        public void SetLayer(int layer)
        {
            // Changes the layer of models already spawned. Models spawned later copy m_Parent's
            // layer in SpawnModel.
            m_Parent.SetLayerRecursively(layer);
        }

        public void Equip(RuntimeAnimatorController controller, CustomiseState state, Action<Animator> callback)
        {
            // Every load in this class passes this component as host, so this call targets loads
            // still pending from an earlier, unfinished build.
            Assets.StopLoadingByHost(this);
            m_Switcher.RemoveAllItems();

            // Every child except the skeleton is removed. Unity's Destroy only takes effect at the
            // end of the frame, so each child is also unparented at once to keep it out of later
            // child and component searches on this transform.
            List<Transform> children = transform.GetChildren();

            for(int i = 0; i < children.Count; i++)
            {
                if(children[i].name.Contains("skeleton") == false)
                {
                    Destroy(children[i].gameObject);
                    children[i].SetParent(null);
                }
            }

            m_Head = null;
            m_Torso = null;
            m_Leg = null;

            // The skeleton is thrown away only when a previous state exists and the body id
            // changes. With the same body, the rig and bone map are reused and BeginBuild skips
            // SpawnSkeleton.
            if(m_State != null && m_SkeletonRoot != null && m_State.Body.Id != state.Body.Id)
            {
                Destroy(m_SkeletonRoot);
                m_SkeletonRoot.transform.SetParent(null);
                m_SkeletonRoot = null;
                m_Skeleton.Clear();
            }

            // The lambda reads m_Animator when the build finishes, so after a skeleton respawn the
            // caller gets the new Animator.
            BeginBuild(controller, state, () => callback.Invoke(m_Animator));
        }

        private void BeginBuild(RuntimeAnimatorController controller, CustomiseState state, Action callback)
        {
            // m_State is set before GetVisible, SpawnSkeleton and GroupItems run, because all of
            // them read its body, head and skin ids. The belt colour is captured here for
            // ApplyBelt at the end of the chain.
            m_State = new CustomiseState(state);
            m_BeltColour = m_State.BeltColour;

            // The items come from the argument and are filtered against the body id of the state
            // just stored.
            List<EquippableVariant> products = GetVisible(state.GetCurrentItems());

            // When there is no skeleton (the first build or after a body change), the items are
            // grouped only after the skeleton has loaded, because AddItem needs m_SkeletonRoot and
            // the bone map.
            if(m_SkeletonRoot == null)
            {
                SpawnSkeleton(controller, () =>
                {
                    GroupItems(products, callback);
                });

                return;
            }

            GroupItems(products, callback);
        }

        private void SpawnSkeleton(RuntimeAnimatorController controller, Action callback)
        {
            // For a body id "b1", the rig is loaded from bundle "equipment/models/b1" as file
            // "equipment/models/skeleton_b1.fbx".
            string skeleton = "skeleton_" + m_State.Body.Id + ".fbx";

            Assets.LoadAsset(this, ModelRoot + m_State.Body.Id, ModelRoot + skeleton, (GameObject obj) =>
            {
                // The loaded prefab is cloned and parented with worldPositionStays false, so the
                // rig keeps its local pose relative to this object.
                m_SkeletonRoot = obj.Clone();
                m_SkeletonRoot.transform.SetParent(m_Parent, false);

                // The prefab root must carry an Animator; the controller passed to Equip is
                // assigned to it here.
                m_Animator = m_SkeletonRoot.GetComponent<Animator>();
                m_Animator.runtimeAnimatorController = controller;

                // The map is emptied before it is refilled. Dictionary.Add throws on a repeated
                // key, so every transform name under the skeleton, the root included, must be
                // unique.
                m_Skeleton.Clear();

                Transform[] skeletonParts = m_SkeletonRoot.GetComponentsInChildren<Transform>();
                List<Transform> skeletonList = skeletonParts.ToList<Transform>();

                skeletonList.ForEach(delegate(Transform part)
                {
                    m_Skeleton.Add(part.name, part);
                });

                callback.AttemptInvoke();
            }, true);
        }

        /// <summary>
        /// Keeps each item whose Type is absent from the list Stock.GetVisible returns for these
        /// items and the current body id, preserving input order. For example, if that list holds
        /// Beret, a Beret item is dropped and the rest pass.
        /// </summary>
        private List<EquippableVariant> GetVisible(List<EquippableVariant> products)
        {
            List<EquipmentType> types = Data.Instance.Stock.GetVisible(products, m_State.Body.Id);

            List<EquippableVariant> visible = new List<EquippableVariant>();

            for(int i = 0; i < products.Count; i++)
            {
                if(types.Contains(products[i].Type) == false)
                    visible.Add(products[i]);
            }

            return visible;
        }

        /// <summary>
        /// Sorts the items by BodyPart and runs the build as nested counted stages: three skin
        /// segments, then the eye and mouthguard materials, then tattoos, then every item model,
        /// then the belt, and finally the callback. Each Task is created with the number of
        /// Increment calls its stage makes, and its action starts the next stage.
        /// </summary>
        private void GroupItems(List<EquippableVariant> items, Action callback)
        {
            Dictionary<BodyPart, List<EquippableVariant>> products = new Dictionary<BodyPart, List<EquippableVariant>>();

            // A list is made for every BodyPart value so the lookups below always find a key. This
            // includes None, which holds tattoos and the mouthguard.
            List<BodyPart> parts = Utilities.GetValues<BodyPart>();

            for(int i = 0; i < parts.Count; i++)
                products.Add(parts[i], new List<EquippableVariant>());

            for(int i = 0; i < items.Count; i++)
                products[items[i].Part].Add(items[i]);

            // Runs after the head, torso and leg steps below have each incremented it, whether
            // each segment was spawned or counted directly.
            Task bodyTask = new Task(3, () =>
            {
                Task equipperTask = new Task(3, () =>
                {
                    // The skin segments are handed to the switcher before tattoos are applied,
                    // because ApplyTattoo finds them through m_Switcher.Equipped by name.
                    AddItem(m_Head, BodyPart.Head, EquipmentLayer.Face);
                    AddItem(m_Torso, BodyPart.Torso, EquipmentLayer.TorsoInner);
                    AddItem(m_Leg, BodyPart.Leg, EquipmentLayer.LegInner);

                    // Counts the BodyTattoo and FaceTattoo items in the None group; tattooTask is
                    // given this number as its expected count.
                    int tattooCount = 0;

                    for(int i = 0; i < products[BodyPart.None].Count; i++)
                    {
                        if(products[BodyPart.None][i].Layer == EquipmentLayer.BodyTattoo)
                            tattooCount++;
                        else if(products[BodyPart.None][i].Layer == EquipmentLayer.FaceTattoo)
                            tattooCount++;
                    }

                    Task tattooTask = new Task(tattooCount, () =>
                    {
                        List<ItemMaterialGrabber> grabbers = new List<ItemMaterialGrabber>();
                        List<string> materialName = new List<string>();

                        // Grabbers and material names are appended in the same order from the same
                        // three lists, so materialName[i] belongs to grabbers[i]. Changing one
                        // side alone misaligns the materials.
                        grabbers.AddRange(GetHeadFiles(products[BodyPart.Head]));
                        materialName.AddRange(GetMaterialFiles(products[BodyPart.Head]));

                        grabbers.AddRange(GetTorsoFiles(products[BodyPart.Torso]));
                        materialName.AddRange(GetMaterialFiles(products[BodyPart.Torso]));

                        grabbers.AddRange(GetLegFiles(products[BodyPart.Leg]));
                        materialName.AddRange(GetMaterialFiles(products[BodyPart.Leg]));

                        // Filled in load completion order, not grabber order. A failed model load
                        // adds a null entry, which AddItem skips.
                        List<global::Tuple<GameObject, BodyPart, EquipmentLayer>> models = new List<global::Tuple<GameObject, BodyPart, EquipmentLayer>>();

                        // Fires after every grabber's model and material have reported back. Item
                        // models are attached only then, and the belt is applied after they are in
                        // the switcher because ApplyBelt looks up belt objects there.
                        Task equipmentTask = new Task(grabbers.Count, () =>
                        {
                            for(int i = 0; i < models.Count; i++)
                                AddItem(models[i].A, models[i].B, models[i].C);

                            Task beltTask = new Task(1, callback);
                            ApplyBelt(products, beltTask.Increment);
                        });

                        for(int i = 0; i < grabbers.Count; i++)
                        {
                            string model = grabbers[i].ModelName;
                            BodyPart part = grabbers[i].Part;
                            EquippableVariant item = grabbers[i].Product;

                            // Head items load their model from the head id's bundle and all others
                            // from the body id's bundle. The material bundle is the item id, and
                            // the material goes on a renderer named like the model.
                            string typePart = grabbers[i].IsHead() ? m_State.Head.Id : m_State.Body.Id;

                            SpawnBodySegment(model, typePart, item.Id, materialName[i], model, (GameObject arg) =>
                            {
                                models.Add(global::Tuple.Create(arg, part, item.Layer));
                                equipmentTask.Increment();
                            });
                        }
                    });

                    ApplyTattoo(products, tattooTask.Increment);
                });

                // The eye materials go onto the head renderers "eyel" and "eyer". With no head,
                // the three expected increments are made directly so the chain still advances.
                if(m_Head != null)
                {
                    AssignMaterial(m_Head, "eyes", "eyes", "eyel", equipperTask.Increment);
                    AssignMaterial(m_Head, "eyes", "eyes", "eyer", equipperTask.Increment);
                    ApplyMouthguard(products, m_Head, m_State.Head.Id, m_State.Body.Id, equipperTask.Increment);
                }
                else
                {
                    equipperTask.Increment();
                    equipperTask.Increment();
                    equipperTask.Increment();
                }
            });

            // The lowercased text of the primary skin colour is the material bundle for all three
            // skin segments.
            string skinColour = m_State.SkinColour.PrimaryColour.ToString().ToLower();

            // Equip nulls m_Head, m_Torso and m_Leg, so after an Equip each segment is spawned
            // here. The else branches count a segment that is kept.
            if(m_Head == null)
            {
                string headSkin = GetHeadSkin(products[BodyPart.Head]);

                SpawnBodySegment(headSkin, m_State.Head.Id, skinColour, GetHeadMaterialName(), headSkin, (GameObject arg) =>
                {
                    m_Head = arg;
                    bodyTask.Increment();
                });
            }
            else
                bodyTask.Increment();

            // The torso model name depends on the worn torso layers (see GetTorsoSkin). Its
            // material goes onto a renderer carrying that same name.
            if(products[BodyPart.Torso].Count > 0 || m_Torso == null)
            {
                string torsoSkin = GetTorsoSkin(products[BodyPart.Torso]);

                SpawnBodySegment(torsoSkin, m_State.Body.Id, skinColour, GetBodyMaterialName(), torsoSkin, (GameObject arg) =>
                {
                    m_Torso = arg;
                    bodyTask.Increment();
                });
            }
            else
                bodyTask.Increment();

            if(products[BodyPart.Leg].Count > 0 || m_Leg == null)
            {
                string legSkin = GetLegSkin(products[BodyPart.Leg]);

                SpawnBodySegment(legSkin, m_State.Body.Id, skinColour, GetBodyMaterialName(), legSkin, (GameObject arg) =>
                {
                    m_Leg = arg;
                    bodyTask.Increment();
                });
            }
            else
                bodyTask.Increment();
        }

        /// <summary>
        /// Loads a model, assigns a material to its renderer named rendererName, then passes the
        /// model on. A failed model load passes null through, and AssignMaterial still completes,
        /// so counted stages keep advancing.
        /// </summary>
        private void SpawnBodySegment(string modelName, string part, string bundle, string materialName, string rendererName, Action<GameObject> callback)
        {
            SpawnModel(modelName, part, (model) =>
            {
                AssignMaterial(model, bundle, materialName, rendererName, () =>
                {
                    callback.Invoke(model);
                });
            });
        }

        /// <summary>
        /// Hides the named skinned renderer if the model has one; the callback runs in both cases.
        /// </summary>
        private void FindAndDisable(GameObject model, string rendererName, Action callback)
        {
            SkinnedMeshRenderer renderer = model.transform.FindComponent<SkinnedMeshRenderer>(rendererName);

            if(renderer != null)
                renderer.SetActive(false);

            callback.AttemptInvoke();
        }

        /// <summary>
        /// Loads a material and puts it on the named SkinnedMeshRenderer of the model. Shader.Find
        /// rebinds the material to the shader of the same name available at runtime. A missing
        /// material or renderer is logged, and the callback runs in every case, so a counting Task
        /// is still advanced after a failed load.
        /// </summary>
        private void AssignMaterial(GameObject model, string bundle, string materialName, string rendererName, Action callback)
        {
            SpawnMaterial(materialName, bundle, (material) =>
            {
                if(material != null)
                {
                    material.shader = Shader.Find(material.shader.name);

                    if(model != null)
                    {
                        SkinnedMeshRenderer renderer = model.transform.FindComponent<SkinnedMeshRenderer>(rendererName);

                        if(renderer != null)
                            renderer.material = material;
                        else
                            Debug.LogError("Missing renderer : " + rendererName + " on model : " + model.name + " for material : " + materialName);
                    }
                }
                else
                    Debug.LogError("No Material: " + materialName + " Bundle : " + bundle);

                callback.AttemptInvoke();
            });
        }

        /// <summary>
        /// For file name "torso_b1" and part "b1", the file is "equipment/models/torso_b1.fbx" in
        /// bundle "equipment/models/b1". The loaded asset is flagged HideAndDontSave, while its
        /// clone takes this object's layer and is parented keeping its world position. A failed
        /// load logs an error and passes null.
        /// </summary>
        private void SpawnModel(string fileName, string part, Action<GameObject> callback)
        {
            Assets.LoadAsset<GameObject>(this, ModelRoot + part, ModelRoot + fileName + ".fbx", (loaded) =>
            {
                if(loaded != null)
                {
                    loaded.hideFlags = HideFlags.HideAndDontSave;

                    GameObject model = loaded.Clone();
                    model.SetLayerRecursively(m_Parent.gameObject.layer);
                    model.transform.SetParent(m_Parent, true);

                    callback.Invoke(model);
                }
                else
                {
                    Debug.LogError("No Model for : " + fileName);
                    callback.Invoke(null);
                }
            }, true);
        }

        /// <summary>
        /// Material "x" in bundle "y" loads "equipment/materials/x.mat" from bundle
        /// "equipment/assets/y". The callback receives whatever the load yields, null included.
        /// </summary>
        private void SpawnMaterial(string materialName, string bundle, Action<Material> callback)
        {
            Assets.LoadAsset<Material>(this, AssetRoot + bundle, MaterialRoot + materialName + ".mat", callback, true);
        }

        /// <summary>
        /// Same scheme as SpawnMaterial, for png files under TextureRoot.
        /// </summary>
        private void SpawnTexture(string textureName, string bundle, Action<Texture2D> callback)
        {
            Assets.LoadAsset<Texture2D>(this, AssetRoot + bundle, TextureRoot + textureName + ".png", callback, true);
        }

        /// <summary>
        /// Null models from failed loads are skipped. The rest need m_SkeletonRoot, so this runs
        /// only after SpawnSkeleton has finished.
        /// </summary>
        private void AddItem(GameObject model, BodyPart part, EquipmentLayer layer)
        {
            if(model != null)
                m_Switcher.AddEquipment(model, part, m_SkeletonRoot.transform, m_Skeleton, layer);
        }

        /// <summary>
        /// Returns one material name per item, in the same order; GroupItems relies on this to pair
        /// names with grabbers.
        /// </summary>
        private List<string> GetMaterialFiles(List<EquippableVariant> items)
        {
            List<string> materialFiles = new List<string>();

            for(int i = 0; i < items.Count; i++)
                materialFiles.Add(GetMaterialFile(items[i]));

            return materialFiles;
        }

        /// <summary>
        /// Items exempted by CheckForNoneMaterial use their id alone, and the rest add the body id.
        /// For example, id "Cap01" with body "b1" gives "cap01_b1", while a Glasses item with id
        /// "G2" gives "g2".
        /// </summary>
        private string GetMaterialFile(EquippableVariant item)
        {
            string file = item.Id;

            if(CheckForNoneMaterial(item) == false)
                file += "_" + m_State.Body.Id;

            return file.ToLower();
        }

        /// <summary>
        /// Returns true for the Beard and Hair layers and for the listed types, whose material
        /// names carry no body id.
        /// </summary>
        private bool CheckForNoneMaterial(EquippableVariant item )
        {
            List<EquipmentLayer> noTypeBundleCheck = new List<EquipmentLayer>() {EquipmentLayer.Beard,
                                                                                 EquipmentLayer.Hair
                                                                                };

            List<EquipmentType> noTypeCheck =        new List<EquipmentType>() {EquipmentType.Daredevil,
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
                                                                                EquipmentType.TopHat,
                                                                                EquipmentType.Monacle,
                                                                                EquipmentType.Shoes,
                                                                                EquipmentType.LegWraps
                                                                               };


            if(noTypeBundleCheck.Contains(item.Layer))
                return true;

            if(noTypeCheck.Contains(item.Type))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the model files for the given head items
        /// </summary>
        /// <param name="items"></param>
        private List<ItemMaterialGrabber> GetHeadFiles(List<EquippableVariant> items)
        {
            List<ItemMaterialGrabber> materialFiles = new List<ItemMaterialGrabber>();

            for(var i = 0; i < items.Count; i++)
            {
                EquippableVariant item = items[i];
                // Hair takes the hat's type as a suffix, so a Hair item of type T under a Beret
                // with body "b1" gives "t_beret_b1". Beard uses the head id and every other item
                // uses the body id.
                string file = item.Type.ToString();
                EquippableVariant hat = items.Find(v => v.Layer == EquipmentLayer.Hat);

                if(item.Layer == EquipmentLayer.Hair)
                    file = AddToFileName(file, hat);

                // The part comes from the item's layer, not from item.Part.
                BodyPart part = item.Layer.GetBodyPart();
                string typePart = m_State.Body.Id;

                if(item.Layer == EquipmentLayer.Beard)
                    typePart = m_State.Head.Id;

                materialFiles.Add(new ItemMaterialGrabber((file + "_" + typePart).ToLower(), part, item));
            }

            return materialFiles;
        }

        private List<ItemMaterialGrabber> GetTorsoFiles(List<EquippableVariant> items)
        {
            List<ItemMaterialGrabber> materialFiles = new List<ItemMaterialGrabber>();

            for(int i = 0; i < items.Count; i++)
            {
                string file = GetTorsoFile(items[i], items);
                BodyPart part = items[i].Layer.GetBodyPart();
                materialFiles.Add(new ItemMaterialGrabber(file, part, items[i]));
            }

            return materialFiles;
        }

        /// <summary>
        /// A TorsoMedium item takes the outer item's type, and a TorsoInner item takes the outer's
        /// type then the medium's. For example, an inner of type T under a GiTopSleeved outer, with
        /// no medium and body "b1", gives "t_gitopsleeved_b1".
        /// </summary>
        private string GetTorsoFile(EquippableVariant current, List<EquippableVariant> items)
        {
            string file = current.Type.ToString();

            EquippableVariant outer = items.Find(v => v.Layer == EquipmentLayer.TorsoOuter);
            EquippableVariant medium = items.Find(v => v.Layer == EquipmentLayer.TorsoMedium);

            if(current.Layer == EquipmentLayer.TorsoMedium)
                file = AddToFileName(file, outer);
            else if(current.Layer == EquipmentLayer.TorsoInner)
                file = AddToFileName(file, outer, medium);

            return (file + "_" + m_State.Body.Id).ToLower();
        }

        private List<ItemMaterialGrabber> GetLegFiles(List<EquippableVariant> items)
        {
            List<ItemMaterialGrabber> materialFiles = new List<ItemMaterialGrabber>();

            for(int i = 0; i < items.Count; i++)
            {
                EquippableVariant item = items[i];
                string file = item.Type.ToString();


                // pantTypes and workingTypes hold the same four types. workingTypes governs
                // LegOuter and LegInner naming, and pantTypes governs ankle support naming.
                List<EquipmentType> pantTypes = new List<EquipmentType>() {EquipmentType.GiPants,
                                                                           EquipmentType.KickboxingPants,
                                                                           EquipmentType.GiPantsRipped,
                                                                           EquipmentType.KungFuPants
                                                                          };

                List<EquipmentType> workingTypes = new List<EquipmentType>() {EquipmentType.GiPants,
                                                                              EquipmentType.KickboxingPants,
                                                                              EquipmentType.GiPantsRipped,
                                                                              EquipmentType.KungFuPants
                                                                             };
                List<EquipmentType> noAnkleCheck = new List<EquipmentType>() {EquipmentType.BoardShorts};

                EquippableVariant outer = items.Find(v => v.Layer == EquipmentLayer.LegOuter);
                EquippableVariant ankleArmour = items.Find(v => v.Layer == EquipmentLayer.AnkleArmour);

                // A LegOuter GiPants with an AnkleArmour item of type A and body "b1" gives
                // "gipants_a_b1", or "gipants_b1" without the armour. A LegInner outside the four
                // types takes the outer's type instead, and knee supports take the outer's type
                // only under BoardShorts.
                if(item.Layer == EquipmentLayer.LegOuter && workingTypes.Contains(item.Type))
                    file = AddToFileName(file, ankleArmour);

                if(item.Layer == EquipmentLayer.LegInner)
                {
                    if(workingTypes.Contains(item.Type))
                        file = AddToFileName(file, ankleArmour);
                    else
                        file = AddToFileName(file, outer);
                }

                if(item.Layer == EquipmentLayer.KneeSupports && outer != null && noAnkleCheck.Contains(outer.Type))
                    file = AddToFileName(file, outer);

                if(item.Layer == EquipmentLayer.AnkleSupports && outer != null && pantTypes.Contains(outer.Type))
                    file = AddToFileName(file, outer);

                BodyPart part = item.Layer.GetBodyPart();
                materialFiles.Add(new ItemMaterialGrabber((file + "_" + m_State.Body.Id).ToLower(), part, item));
            }

            return materialFiles;
        }

        /// <summary>
        /// Makes one material load per BodyTattoo or FaceTattoo item, named id plus "_" plus body
        /// id (face tattoos included) from the bundle of the item id. Its main texture goes to the
        /// matching skin segment, found in m_Switcher.Equipped by the same name that GetTorsoSkin,
        /// GetLegSkin or GetHeadSkin gave the spawned segment. Each tattoo reports through callback
        /// whether it applied or failed to load.
        /// </summary>
        private void ApplyTattoo(Dictionary<BodyPart, List<EquippableVariant>> items, Action callback)
        {
            List<EquippableVariant> tattoos = items[BodyPart.None];

            for(int j = 0; j < tattoos.Count; j++)
            {
                if(tattoos[j].Layer == EquipmentLayer.BodyTattoo)
                {
                    SpawnMaterial(tattoos[j].Id + "_" + m_State.Body.Id, tattoos[j].Id, delegate(Material arg)
                    {
                        if(arg != null)
                        {
                            Task tattooTask = new Task(2, callback);

                            string torsoSkin = GetTorsoSkin(items[BodyPart.Torso]);
                            string legSkin = GetLegSkin(items[BodyPart.Leg]);

                            Texture tattooTexture = arg.mainTexture;
                            AssignTattoo(m_Switcher.Equipped[BodyPart.Torso].Find(obj => obj.name == torsoSkin), tattooTexture, tattooTask.Increment);
                            AssignTattoo(m_Switcher.Equipped[BodyPart.Leg].Find(obj => obj.name == legSkin), tattooTexture, tattooTask.Increment);
                        }
                        else
                            callback.AttemptInvoke();
                    }
                                         );
                }
                else if(tattoos[j].Layer == EquipmentLayer.FaceTattoo)
                {
                    SpawnMaterial(tattoos[j].Id + "_" + m_State.Body.Id, tattoos[j].Id, delegate(Material arg)
                    {
                        if(arg == null)
                        {
                            callback.AttemptInvoke();
                            return;
                        }

                        string headSkin = GetHeadSkin(items[BodyPart.Head]);
                        Texture tattooTexture = arg.mainTexture;
                        AssignTattoo(m_Switcher.Equipped[BodyPart.Head].Find(obj => obj.name == headSkin), tattooTexture, callback);
                    }
                                         );
                }
            }
        }

        /// <summary>
        /// Writes the texture into the "_Tattoo" property of the first SkinnedMeshRenderer under
        /// obj. Reading .material gives that renderer its own material instance, so other objects
        /// sharing the asset are untouched. A missing object is skipped, and the callback always
        /// runs.
        /// </summary>
        private void AssignTattoo(GameObject obj, Texture texture, Action callback)
        {
            if(obj != null)
            {
                Material material = obj.GetComponentInChildren<SkinnedMeshRenderer>().material;
                material.SetTexture("_Tattoo", texture);
            }

            callback.AttemptInvoke();
        }

        /// <summary>
        /// Without a MouthGuard item, the "mouthguard" material and bundle are used; with one, its
        /// id serves as both. The material goes on the head renderer named "mouthguard".
        /// </summary>
        private void ApplyMouthguard(Dictionary<BodyPart, List<EquippableVariant>> items, GameObject head, string headID, string bodyID, Action callback)
        {
            List<EquippableVariant> products = items[BodyPart.None];

            EquippableVariant getMouth = products.Find(v => v.Layer == EquipmentLayer.MouthGuard);
            string file = "mouthguard";
            string bundle = "mouthguard";

            if(getMouth != null)
            {
                file = getMouth.Id;
                bundle = getMouth.Id;
            }

            AssignMaterial(m_Head, bundle, file, "mouthguard", callback);
        }

        /// <summary>
        /// A gi item in the torso group puts the belt on "gibelttop_" plus the body id and hides
        /// "gibeltpants_" for that body. Otherwise, gi pants in the leg group get the belt on
        /// "gibeltpants_". The material is "belt_" plus the lowercased belt colour, from a bundle
        /// of the same name, and with no match the callback runs at once.
        /// </summary>
        private void ApplyBelt(Dictionary<BodyPart, List<EquippableVariant>> items, Action callback)
        {
            bool itemFound = false;
            bool altFound = false;

            string materialName = "belt_" + m_BeltColour.ToString().ToLower();

            for(int j = 0; j < items[BodyPart.Torso].Count; j++)
            {
                EquippableVariant check = items[BodyPart.Torso][j];

                if(check.Type == EquipmentType.GiTopSleeved ||
                        check.Type == EquipmentType.GiTopSleeveless ||
                        check.Type == EquipmentType.GiPantsRipped ||
                        check.Type == EquipmentType.GiTopSleevedRipped ||
                        check.Type == EquipmentType.GiTopSleevedRolled)
                {
                    itemFound = true;

                    string torsoBeltPath = "gibelttop_" + m_State.Body.Id;
                    GameObject torsoBelt = m_Switcher.Equipped[BodyPart.Torso].Find(obj => obj.name == torsoBeltPath);

                    SpawnMaterial(materialName, materialName, delegate(Material arg)
                    {
                        AssignBelt(torsoBelt, arg, callback);
                    });

                    string legBeltPath = "gibeltpants_" + m_State.Body.Id;
                    GameObject legBelt = m_Switcher.Equipped[BodyPart.Leg].Find(obj => obj.name == legBeltPath);

                    if(legBelt != null)
                        legBelt.SetActive(false);

                    altFound = true;
                }
            }

            // The leg search runs only when no torso gi item was found, so the belt sits on the
            // top whenever one matched.
            if(altFound == false)
            {
                for(int j = 0; j < items[BodyPart.Leg].Count; j++)
                {
                    EquippableVariant check = items[BodyPart.Leg][j];

                    if(check.Type == EquipmentType.GiPants ||
                            check.Type == EquipmentType.GiPantsRipped)
                    {
                        itemFound = true;

                        string beltPath = "gibeltpants_" + m_State.Body.Id;
                        GameObject Belt = m_Switcher.Equipped[BodyPart.Leg].Find(obj => obj.name == beltPath);

                        SpawnMaterial(materialName, materialName, delegate(Material arg)
                        {
                            AssignBelt(Belt, arg, callback);
                        });
                    }
                }
            }

            if(itemFound == false)
                callback.AttemptInvoke();
        }

        /// <summary>
        /// Sets the material on the SkinnedMeshRenderer of obj itself, not its children. If either
        /// the object or the material is missing it logs an error, and the callback runs in both
        /// cases.
        /// </summary>
        private void AssignBelt(GameObject obj, Material material, Action callback)
        {
            if(obj != null && material != null)
            {
                material.shader = Shader.Find(material.shader.name);
                obj.GetComponent<SkinnedMeshRenderer>().material = material;
            }
            else
                Debug.LogError("Something was missing with belts: obj - " + obj + ", material - " + material);

            callback.AttemptInvoke();
        }

        /// <summary>
        /// Ignores its items: the head skin is always "head_" plus the lowercased head id, e.g.
        /// "head_h1" for head id "H1".
        /// </summary>
        private string GetHeadSkin(List<EquippableVariant> items)
        {
            return (AddToFileName("Head") + "_" + m_State.Head.Id).ToLower();
        }

        /// <summary>
        /// Worn torso layers are appended in the order outer, medium, inner. A GiTopSleeved outer
        /// alone with body "b1" gives "torso_gitopsleeved_b1", the name under which the torso
        /// segment is spawned and later found.
        /// </summary>
        private string GetTorsoSkin(List<EquippableVariant> items)
        {
            EquippableVariant outer = items.Find(v => v.Layer == EquipmentLayer.TorsoOuter);
            EquippableVariant mid = items.Find(v => v.Layer == EquipmentLayer.TorsoMedium);
            EquippableVariant inner = items.Find(v => v.Layer == EquipmentLayer.TorsoInner);

            return (AddToFileName("Torso", outer, mid, inner) + "_" + m_State.Body.Id).ToLower();
        }

        private string GetLegSkin(List<EquippableVariant> items)
        {
            EquippableVariant outer = items.Find(v => v.Layer == EquipmentLayer.LegOuter);
            EquippableVariant inner = items.Find(v => v.Layer == EquipmentLayer.LegInner);
            EquippableVariant knee =  items.Find(v => v.Layer == EquipmentLayer.KneeSupports);

            EquippableVariant ankleWrap =  items.Find(v => v.Layer == EquipmentLayer.AnkleSupports);
            // Leg wraps leave ankle supports out of the name. An outer GiPants with no inner, knee
            // or ankle items and body "b1" gives "leg_gipants_b1".
            EquippableVariant legWrap =  items.Find(v => v.Type == EquipmentType.LegWraps);

            if(legWrap != null)
                ankleWrap = null;

            return (AddToFileName("Leg", outer, inner, knee, ankleWrap) + "_" + m_State.Body.Id).ToLower();
        }

        /// <summary>
        /// Skin material names are skin colour id plus "_" plus body id, not lowercased;
        /// GetHeadMaterialName uses the head id instead.
        /// </summary>
        private string GetBodyMaterialName()
        {
            return m_State.SkinColour.Id + "_" + m_State.Body.Id;
        }

        private string GetHeadMaterialName()
        {
            return m_State.SkinColour.Id + "_" + m_State.Head.Id;
        }

        /// <summary>
        /// Appends "_" plus the type name of each non-null item in argument order, so the order
        /// decides the name. For example, ("Torso", null, GiTopSleeved) gives "Torso_GiTopSleeved";
        /// callers lowercase the result.
        /// </summary>
        private string AddToFileName(string text, params EquippableVariant[] items)
        {
            string file = text;

            for(int i = 0; i < items.Length; i++)
            {
                if(items[i] != null)
                    file += "_" + items[i].Type;
            }

            return file;
        }
    }
}
