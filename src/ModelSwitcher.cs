/*
 * Attaches costume meshes to a character skeleton and tracks them per body part so they can be
 * removed later. Awake must run first, because it fills Equipped with an empty list for every
 * BodyPart value; AddEquipment and RemoveEquipment index that dictionary directly. AddEquipment
 * takes every SkinnedMeshRenderer out of the given equipment object, rebinds it to the skeleton's
 * bones and destroys the leftover object. RemoveEquipment and RemoveAllItems destroy what was
 * recorded and reset the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ModelSwitcher : MonoBehaviour
{
    public Dictionary<BodyPart, List<GameObject>> Equipped;

    private void Awake()
    {
        Equipped = new Dictionary<BodyPart, List<GameObject>>();
        var parts = Utilities.GetValues<BodyPart>();
        for(int i = 0; i < parts.Count; i++)
            Equipped.Add(parts[i], new List<GameObject>());
    }

    public void AddEquipment(GameObject equipment, BodyPart part, Transform skeleton, EquipmentLayer layer = EquipmentLayer.None)
    {
        var meshRenderers = equipment.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var meshRenderer in meshRenderers)
        {
            //Fix Naming Conventions (just in case)
            if(meshRenderer.name.StartsWith("head"))
            {
                meshRenderer.name = "head";
                ResetBlendShapes(meshRenderer);
            } else if(layer == EquipmentLayer.Beard)
            {
                meshRenderer.name = "beard";
                ResetBlendShapes(meshRenderer);
            }

            // Recorded before rebinding so RemoveEquipment can later destroy exactly the renderers
            // added for this part.
            Equipped[part].Add(meshRenderer.gameObject);

            //Fix Bones
            var bones = new List<Transform>();
            // Each bone is replaced by whatever skeleton.Search returns for the same name, keeping
            // the array order, since the mesh's bone weights refer to bones by their index in this
            // array.
            for (int i = 0; i < meshRenderer.bones.Length; i++)
            {
                bones.Add(skeleton.Search(meshRenderer.bones[i].name));
            }
            meshRenderer.bones = bones.ToArray();

            // Moving the renderer out of the equipment hierarchy keeps it from being destroyed
            // with that object below; its final parent is the skeleton.
            meshRenderer.transform.SetParent(transform, true);

            //Fix Bounding Box so animation/movement doesn't cull costume
            Bounds bounds = meshRenderer.localBounds;
            // Extents of 50 give a box 100 units on each side, centred on the renderer's origin.
            bounds.extents = Vector3.one * 50;
            bounds.center = Vector3.zero;
            meshRenderer.localBounds = bounds;

            //Fancy Stuff :p
            meshRenderer.rootBone = skeleton.Search("Bip001 Pelvis");
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.useLightProbes = false;

            //Bone Settings
            meshRenderer.quality = GetBoneAmount(layer);

            meshRenderer.transform.SetParent(skeleton);
        }

        // Only the emptied shell is destroyed, since every renderer was reparented above.
        Destroy(equipment);
    }

    private void ResetBlendShapes(SkinnedMeshRenderer meshRenderer)
    {
        // Every weight is set to 0; with three blend shapes, indices 0, 1 and 2 are cleared.
        int size = meshRenderer.sharedMesh.blendShapeCount;
        for (int i = 0; i < size; i++)
        {
            meshRenderer.SetBlendShapeWeight(i, 0);
        }
    }

    public void RemoveAllItems()
    {
        var parts = Utilities.GetValues<BodyPart>();
        for (int i = 0; i < parts.Count; i++)
            RemoveEquipment(parts[i]);
    }

    public void RemoveEquipment(BodyPart layer)
    {
        for (int i = 0; i < Equipped[layer].Count; i++)
        {
            GameObject gameObject = Equipped[layer][i];
            // Detaching first takes the object out of the skeleton at once, because Destroy only
            // takes effect later in the frame.
            gameObject.transform.SetParent(null);
            Destroy(gameObject);
        }

        // A fresh list replaces the old one, so calling this again on the same part does nothing.
        Equipped[layer] = new List<GameObject>();
    }
    private SkinQuality GetBoneAmount(EquipmentLayer layer)
    {
        // Head and face layers skin with 1 bone per vertex, hands and legs with 2, and torso
        // layers, None and any unlisted layer with 4.
        switch (layer)
        {
            case EquipmentLayer.Hat:
            case EquipmentLayer.Hair:
            case EquipmentLayer.Face:
            case EquipmentLayer.Eyes:
            case EquipmentLayer.Beard:
            case EquipmentLayer.FaceAccessory:
            case EquipmentLayer.FaceTattoo:
            case EquipmentLayer.MouthGuard:
                return SkinQuality.Bone1;
            case EquipmentLayer.TorsoInner:
            case EquipmentLayer.TorsoMedium:
            case EquipmentLayer.TorsoOuter:
            case EquipmentLayer.BodyTattoo:
                return SkinQuality.Bone4;
            case EquipmentLayer.Hands:
            case EquipmentLayer.LegInner:
            case EquipmentLayer.LegOuter:
            case EquipmentLayer.KneeSupports:
            case EquipmentLayer.KneeArmour:
            case EquipmentLayer.AnkleSupports:
            case EquipmentLayer.AnkleArmour:
                return SkinQuality.Bone2;
            case EquipmentLayer.None:
            default:
                return SkinQuality.Bone4;
        }
    }
}
