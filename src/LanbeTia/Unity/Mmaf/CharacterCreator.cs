/*
 * Builds off-screen render characters: each prefab is cloned under a shared parent, shifted along
 * x by its slot index, and given a new RenderTexture that its child camera draws into. The public
 * methods differ only in what they attach to the result, equipment or a fighter, and in how the
 * camera's depth is adjusted, by a per-body distance table or by an explicit offset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class CharacterCreator {
        /// <summary>
        /// Extra camera z distance per body id; a body id missing from this table makes the
        /// Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, float> CameraDistances = new Dictionary<string, float> {
            { "bd1", 0 },
            { "bd2", 0 },
            { "bd3", 10 }
        };

        private Transform m_Parent;

        public CharacterCreator(Transform parent) {
            m_Parent = parent;
        }

        public RenderCharacter CreateEquipmentCharacter(int index, Vector2 size, GameObject prefab, string bodyId = null) {
            var clone = prefab.Clone<RewardEquipment>();

            // Without an explicit body id, the current player fighter's body decides the camera
            // distance.
            bodyId = bodyId ?? GameState.Fighter.Customisation.Body.Id;

            var character = SpawnCharacter(index, size, clone.transform, bodyId);
            character.SetEquipment(clone);
            return character;
        }

        public RenderCharacter CreateFighterCharacter(int index, Vector2 size, GameObject prefab, string bodyId = null) {
            var clone = prefab.Clone<FighterController>();

            bodyId = bodyId ?? GameState.Fighter.Customisation.Body.Id;

            var character = SpawnCharacter(index, size, clone.transform, bodyId);
            character.SetFighter(clone);
            return character;
        }

        public RenderCharacter CreateFighterCharacter(int index, Vector2 size, GameObject prefab, float cameraOffset) {
            var clone = prefab.Clone<FighterController>();

            var character = SpawnCharacter(index, size, clone.transform, cameraOffset);
            character.SetFighter(clone);
            return character;
        }

        private RenderCharacter SpawnCharacter(int index, Vector2 size, Transform clone, string bodyId) {
            var character = SpawnCharacter(index, size, clone);

            var camera = character.Camera.transform;
            // The table value is added to the camera's existing local z, so bd3 moves it 10 units
            // further along z than the prefab placed it.
            camera.SetLocalPos(z: camera.localPosition.z + CameraDistances[bodyId]);

            return character;
        }

        private RenderCharacter SpawnCharacter(int index, Vector2 size, Transform clone, float cameraOffset) {
            var character = SpawnCharacter(index, size, clone);

            // This overload hands the offset to SetLocalPos as given instead of adding it to the
            // camera's z.
            character.Camera.transform.SetLocalPos(cameraOffset);

            return character;
        }

        private RenderCharacter SpawnCharacter(int index, Vector2 size, Transform clone) {
            clone.SetParent(m_Parent, false);

            // Each slot sits 100 units further along x: index 2 is moved 200 units, so clones
            // under one parent stand apart.
            clone.Translate(index * 100, 0, 0);

            // Texture size is the UI size times the game scale, truncated: 200.5 by 300 at scale 2
            // gives 401 by 600, with a 16-bit depth buffer.
            var width = (int)(size.x * Game.Instance.Scale);
            var height = (int)(size.y * Game.Instance.Scale);
            var render = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
            render.name = "render_" + clone.name.ToLower() + "_" + index;
            render.filterMode = FilterMode.Bilinear;
            render.Create();

            var camera = clone.GetComponentInChildren<Camera>();
            camera.targetTexture = render;

            return new RenderCharacter(render, camera, index);
        }
    }
}
