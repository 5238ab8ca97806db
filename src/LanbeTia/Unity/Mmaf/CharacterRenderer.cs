/*
 * Singleton that creates and tracks render characters for UI: a character type chooses one of the
 * serialized prefabs, GetNextIndex gives it the lowest slot number not held by a live character,
 * and the character stays in the list until DestroyCharacter removes it. The RawImage overloads
 * size the render from the image's rect, show the render texture in it and hand back the fighter
 * component through the ref parameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {   
    public class CharacterRenderer : PrefabSingleton<CharacterRenderer> {
        [SerializeField] private GameObject m_RewardEquipmentPrefab;
        [SerializeField] private GameObject m_RewardManPrefab;
        [SerializeField] private GameObject m_VersusManPrefab;
        [SerializeField] private GameObject m_DancingManPrefab;
        [SerializeField] private GameObject m_MagazineManPrefab;

        private List<RenderCharacter> m_Characters;

        private CharacterCreator m_Creator;

        private void Awake() {
            m_Characters = new List<RenderCharacter>();
            m_Creator = new CharacterCreator(transform);
        }

        /// <summary>
        /// The controller is the spawned fighter cast to T; it comes back null when the fighter
        /// isn't a T, and for RewardEquipment, which attaches equipment rather than a fighter.
        /// </summary>
        public static RenderCharacter Create<T>(CharacterType type, RawImage imgRender, ref T controller) where T : FighterController {
            return CreateCharacter(imgRender, ref controller, size => Create(type, size));
        }

        /// <summary>
        /// offset is used only by VersusMan; the other types use bodyId instead.
        /// </summary>
        public static RenderCharacter Create(CharacterType type, Vector2 size, float offset = 0, string bodyId = null) {
            var character = Instance.CreateCharacter(type, size, offset, bodyId);
            Instance.m_Characters.Add(character);
            return character;
        }

        public static RenderCharacter CreateCharacter<T>(RawImage imgRender, ref T controller, Func<Vector2, RenderCharacter> createCharacter) where T : FighterController {
            var size = imgRender.rectTransform.rect.size;

            var character = createCharacter(size);
            controller = character.GetFighterAs<T>();

            imgRender.texture = character.Texture;

            return character;
        }

        public static void DestroyCharacter(RenderCharacter character) {
            // Removing it from the list frees its index for the next GetNextIndex.
            Instance.m_Characters.Remove(character);
            character.Destroy();
        }

        private RenderCharacter CreateCharacter(CharacterType type, Vector2 size, float offset, string bodyId) {
            var index = GetNextIndex();

            switch (type) {
                case CharacterType.RewardEquipment:
                   return m_Creator.CreateEquipmentCharacter(index, size, m_RewardEquipmentPrefab, bodyId);

                case CharacterType.RewardMan:
                   return m_Creator.CreateFighterCharacter(index, size, m_RewardManPrefab, bodyId);

                case CharacterType.VersusMan:
                    return m_Creator.CreateFighterCharacter(index, size, m_VersusManPrefab, offset);

                case CharacterType.DancingMan:
                    return m_Creator.CreateFighterCharacter(index, size, m_DancingManPrefab, bodyId);

                case CharacterType.MagazineMan:
                    return m_Creator.CreateFighterCharacter(index, size, m_MagazineManPrefab, bodyId);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Finds the first gap in the sorted indices of live characters: {0, 1, 3} gives 2, {0, 1,
        /// 2} gives 3 and an empty list gives 0.
        /// </summary>
        private int GetNextIndex() {
            var characters = m_Characters.Clone();
            characters.Sort((x, y) => x.Index.CompareTo(y.Index));

            for (var i = 0; i < characters.Count; i++) {
                if (i != characters[i].Index) {
                    return i;
                }
            }

            return characters.Count;
        }
    }   
}
