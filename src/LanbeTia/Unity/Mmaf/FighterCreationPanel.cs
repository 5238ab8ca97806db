/*
 * Base for the creation panels. It holds the shared profile, its customisation state and the
 * fighter controller, and it raises UpdateFighter, which the HUD handles by re-equipping the
 * fighter.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class FighterCreationPanel : HudPanel
    {
        protected FighterProfile m_Profile;

        protected CustomiseState m_State;

        protected FighterCreationController m_Fighter;

        public event Action<Action> UpdateFighter = delegate { };

        public virtual void Initialise(FighterProfile profile)
        {
            m_Profile = profile;
            // Caches profile.Customisation, so the panel must be initialised again whenever the
            // profile changes.
            m_State = profile.Customisation;
        }

        public void SetFighter(FighterCreationController fighter)
        {
            m_Fighter = fighter;
        }

        protected void UpdateEquipment(Action callback)
        {
            UpdateFighter(callback);
        }
    }
}
