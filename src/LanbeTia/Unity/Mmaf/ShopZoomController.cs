/*
 * Moves the shop camera between body parts. A zoom-in button picks a part from its own name, the
 * up and down buttons step to the neighbouring part, and zoom-out returns to None. Each move plays
 * one named camera path, forwards or backwards, with input disabled until the path finishes.
 * m_CurrentPart holds the part in view and starts at the enum's zero value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ShopZoomController : MonoBehaviour {
        private BodyPart m_CurrentPart;

        public void OnBtnZoomUp(Interaction eventData) {
            // Stepping works on the integer value, so neighbouring parts need adjacent enum
            // values. Going up from Head zooms out instead.
            if (m_CurrentPart == BodyPart.Head) {
                OnBtnZoomOut(eventData);
            } else {
                BodyPart previousPart = m_CurrentPart;
                BodyPart newPart = m_CurrentPart = (BodyPart)((int)m_CurrentPart - 1);
                PlayZoomPath(previousPart, newPart);
            }
        }

        public void OnBtnZoomDown(Interaction eventData) {
            // Going down from Leg zooms out instead of stepping past the last part.
            if (m_CurrentPart == BodyPart.Leg) {
                OnBtnZoomOut(eventData);
            } else {
                BodyPart previousPart = m_CurrentPart;
                BodyPart newPart = m_CurrentPart = (BodyPart)((int)m_CurrentPart + 1);
                PlayZoomPath(previousPart, newPart);
            }
        }

        public void OnBtnZoomIn(Interaction eventData) {
            // Hides the pressed zoom button's group and shows its sibling group.
            SwitchZoomButtons(eventData.Transform.parent);
            // The part name is the button name with its first seven characters removed. Parsing
            // fails for names that don't match a BodyPart value.
            string partName = eventData.Button.name.Remove(0, 7);
            m_CurrentPart = Extensions.ParseEnum<BodyPart>(partName);
            PlayZoomPath(BodyPart.None, m_CurrentPart);

        }

        public void OnBtnZoomOut(Interaction eventData) {
            SwitchZoomButtons(eventData.Transform.parent);
            // The path is played from the old part before the current part is cleared, because the
            // path needs that old part.
            PlayZoomPath(m_CurrentPart, BodyPart.None);
            m_CurrentPart = BodyPart.None;
        }

        private void PlayZoomPath(BodyPart from, BodyPart to) {
            // Paths are always named from the lower enum value to the higher, so one path serves a
            // pair of parts in both directions. Going from the higher value to the lower plays
            // that path backwards, from 1 to 0.
            if (from < to) {
                PlayPath(from, to, true);
            } else {
                PlayPath(to, from, false);
            }
        }

        private void PlayPath(BodyPart from, BodyPart to, bool forwards) {
            string className = typeof(ShopHud).Name;
            // Path names take the form "ShopHud-<lower part>-<higher part>".
            string path = string.Format("{0}-{1}-{2}", className, from, to);
            float start = forwards ? 0 : 1f;
            float end = 1f - start;

            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            MonoSingleton<CameraMan>.Instance.PlayPath(path, start, end, () => {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
            });
        }

        private void SwitchZoomButtons(Transform current) {
            List<Transform> siblings = current.parent.GetChildren();
            // The zoom button groups sit as siblings under one parent. The first sibling that
            // isn't the current group is shown, so only a pair behaves as a true swap.
            Transform toShow = siblings.Find(t => t != current);
            toShow.SetActive(true);
            current.SetActive(false);
        }
    }
}
