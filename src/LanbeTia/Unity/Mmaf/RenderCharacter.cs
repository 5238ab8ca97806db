/*
 * Holds one render character's texture, camera and slot index, fixed at construction, plus the
 * fighter or equipment attached afterwards; Destroy removes whichever scene objects were attached
 * and frees the texture.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class RenderCharacter {
        private FighterController m_Fighter;

        public RewardEquipment Equipment { get; private set; }

        public RenderTexture Texture { get; private set; }

        public Camera Camera { get; private set; }

        public int Index { get; private set; }

        public RenderCharacter(RenderTexture render, Camera camera, int index) {
            Texture = render;
            Camera = camera;
            Index = index;
        }

        public T GetFighterAs<T>() where T : FighterController {
            return m_Fighter as T;
        }

        public void SetFighter(FighterController fighter) {
            m_Fighter = fighter;
        }

        public void SetEquipment(RewardEquipment equipment) {
            Equipment = equipment;
        }

        public void Destroy() {
            if (m_Fighter != null) {
                Object.Destroy(m_Fighter.gameObject);
            }

            if (Equipment != null) {
                Object.Destroy(Equipment.gameObject);
            }

            if (Texture != null) {
                // Release frees the texture's GPU memory before the texture object itself is
                // destroyed.
                Texture.Release();
                Object.Destroy(Texture);
            }
        }
    }
}
