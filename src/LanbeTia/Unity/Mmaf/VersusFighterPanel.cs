/*
 * Shows the player and opponent fighters as rendered characters in two raw images for the versus
 * screen. Awake creates both characters, and each side is then set up by loading its equipment and
 * calling Begin. The show methods only play panel animations. The rendered characters are
 * destroyed with the panel while the renderer singleton is still alive.
 */
using System;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class VersusFighterPanel : HudPanel
    {
        private VersusFighterController m_OpponentController;
        private VersusFighterController m_PlayerController;

        private RenderCharacter m_OpponentCharacter;
        private RenderCharacter m_PlayerCharacter;

        private RawImage m_ImgOpponent;
        private RawImage m_ImgPlayer;

        /// <summary>
        /// One random value shared by both sides. The player is begun with it and the opponent with
        /// its negation, so a draw of 3 gives 3 and -3.
        /// </summary>
        private Int32 m_FighterPos;

        protected override void Awake()
        {
            base.Awake();

            m_ImgOpponent = m_Transform.FindComponent<RawImage>("ImgOpponent");
            m_ImgPlayer = m_Transform.FindComponent<RawImage>("ImgPlayer");

            // Each character gets its own offset in the renderer: 4 for the opponent and -12 for
            // the player.
            SpawnFighter(m_ImgOpponent, ref m_OpponentCharacter, ref m_OpponentController, 4f);
            SpawnFighter(m_ImgPlayer, ref m_PlayerCharacter, ref m_PlayerController, -12f);

            m_FighterPos = Utilities.GetRandom(1, 4);
        }

        void OnDestroy()
        {
            // Skipped when the renderer singleton is gone, as can happen when the scene is torn
            // down.
            if (PrefabSingleton<CharacterRenderer>.IsAlive)
            {
                CharacterRenderer.DestroyCharacter(m_OpponentCharacter);
                CharacterRenderer.DestroyCharacter(m_PlayerCharacter);
            }
        }

        public void ShowFighters(Action callback)
        {
            m_Animation.Play("ShowFighters", callback);
        }

        public void ShowOpponent(Action callback)
        {
            m_Animation.Play("ShowOpponent", callback);
        }

        public void ShowPlayer(Action callback)
        {
            m_Animation.Play("ShowPlayer", callback);
        }

        public void InitialiseOpponent(FighterProfile fighter, Action callback)
        {
            InitialiseFighter(m_OpponentController, fighter, false, callback);
        }

        public void InitialisePlayer(FighterProfile fighter, Action callback)
        {
            InitialiseFighter(m_PlayerController, fighter, true, callback);
        }

        void InitialiseFighter(VersusFighterController controller, FighterProfile fighter, Boolean isPlayer, Action callback)
        {
            // Begin and the callback wait until the fighter's equipment has been applied.
            controller.SetEquipment(fighter.Customisation, () =>
            {
                controller.Begin(isPlayer ? m_FighterPos : m_FighterPos * -1);
                callback.AttemptInvoke();
            });
        }

        /// <summary>
        /// The character and controller come back through ref so Awake can store them in the
        /// panel's fields. The factory lambda receives the render size from CreateCharacter.
        /// </summary>
        void SpawnFighter(RawImage img, ref RenderCharacter character, ref VersusFighterController controller, Single offset)
        {
            character = CharacterRenderer.CreateCharacter(img, ref controller, (size) => CharacterRenderer.Create(CharacterType.VersusMan, size, offset));
        }
    }
}
