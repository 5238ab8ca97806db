/*
 * Moves skinned meshes from a loaded equipment object onto a character skeleton, and tracks them
 * per body part so they can be removed later. Awake creates an empty list for every BodyPart, so
 * AddEquipment and RemoveEquipment can index Equipped without checks. AddEquipment rebinds each
 * mesh to the character's bones by name, then destroys the emptied source object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ModelSwitcher : MonoBehaviour
	{
		public Dictionary<BodyPart, List<GameObject>> Equipped;
		
		private void Awake()
		{
			Equipped = new Dictionary<BodyPart, List<GameObject>>();
			var values = Utilities.GetValues<BodyPart>();
			for(int i = 0; i < values.Count; i++)
			{
				Equipped.Add(values[i], new List<GameObject>());
			}
		}

		//============================================================================================================
		// Equipment
		//============================================================================================================
		public void AddEquipment(GameObject equipment, BodyPart part, Transform root, Dictionary<string, Transform> bones, EquipmentLayer layer = EquipmentLayer.None)
		{
			var meshes = equipment.GetComponentsInChildren<SkinnedMeshRenderer>();

			foreach (var mesh in meshes)
			{
				// Head meshes are renamed "head" and beard-layer meshes "beard", with every blend
				// shape weight set to 0 so they start from a neutral shape.
				if (mesh.name.StartsWith("head"))
				{
					mesh.name = "head";
					ResetBlendShapes(mesh);
				}
				else if(layer == EquipmentLayer.Beard)
				{
					mesh.name = "beard";
					ResetBlendShapes(mesh);
				}

				Equipped[part].Add(mesh.gameObject);

				var gearBones = new Transform[mesh.bones.Length];
				for (int i = 0; i < mesh.bones.Length; i++)
				{
					// Every source bone name must exist in bones, or the lookup throws
					// KeyNotFoundException.
					gearBones[i] = bones[mesh.bones[i].name];
				}
				mesh.bones = gearBones;

				mesh.transform.SetParent(transform, true);

				// Extents of 50 give a fixed box 100 units wide centred on the origin, so culling
				// no longer depends on the source mesh's bounds.
				var bounds = mesh.localBounds;
				bounds.extents = Vector3.one * 50;
				bounds.center = Vector3.zero;

				mesh.localBounds = bounds;
				mesh.rootBone = bones["Bip001 Pelvis"];

				mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				mesh.receiveShadows = false;

				mesh.useLightProbes = false;
				// Head layers skin with one bone per vertex, hands and leg pieces with two, and
				// torso layers and everything else with four.
				mesh.quality = GetBoneAmount(layer);

				mesh.transform.SetParent(root);
			}

			// Only the meshes were moved out, so destroying the source removes what remains of its
			// hierarchy.
			Destroy(equipment);
		}

		private void ResetBlendShapes(SkinnedMeshRenderer meshRenderer)
		{
			int blendShapesCount = meshRenderer.sharedMesh.blendShapeCount;
			for(int i = 0; i < blendShapesCount; i++)
			{
				meshRenderer.SetBlendShapeWeight(i, 0);
			}
		}

		public void RemoveAllItems()
		{
			var parts = Utilities.GetValues<BodyPart>();
			for (int i = 0; i < parts.Count; i++)
			{
				RemoveEquipment(parts[i]);
			}
		}

		private void RemoveEquipment(BodyPart layer)
		{
			for (int i = 0; i < Equipped[layer].Count; i++)
			{
				var g = Equipped[layer][i];
				// Destroy is deferred to the end of the frame, so detaching first takes the mesh
				// out of the character's hierarchy immediately.
				g.transform.SetParent(null);
				Destroy(g);
			}
			// Replacing the list leaves the part empty and ready for new equipment.
			Equipped[layer] = new List<GameObject>();
		}

		private SkinQuality GetBoneAmount(EquipmentLayer layer)
		{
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
}
