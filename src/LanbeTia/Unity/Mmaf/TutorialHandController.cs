/*
 * Places a tutorial hand over the buttons a TutorialHand names and waits for the player to use one
 * of them. Initialise finds each button path under the HUD, dialog or environment root, tags the
 * buttons for tutorial input, and listens for a tap end, or a drag begin for swipe and drag-drop
 * hands. Any such event asks TutorialManager to close all hands. It then parents and offsets the
 * hand, starts its effects and draws it last. Close undoes the tags and listeners, stops effects
 * and destroys the hand; m_Buttons exists only after Initialise.
 */
using LanbeTia.Unity.Mmaf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialHandController : MonoBehaviour
    {
        #region Private Fields

        private List<RectButton> m_Buttons;
        private TutorialHand m_Data;
        private List<TutorialFx> m_TabFx;

        #endregion Private Fields

        #region Static Fields
        /// <summary>
        /// Substrings that mark a path as an options button: such paths get no tab effect and no
        /// tap listener, and environment lookups for them search the HUD instead.
        /// </summary>
        private static readonly List<string> OptionPaths = new List<string> { "Timer/Button", "Bar/Left/BtnOptions" };
        #endregion Static Fields

        #region Private Methods

        private void Awake()
        {
            m_TabFx = new List<TutorialFx>();
        }

        public void Initialise(TutorialHand hand, RectButton overrideButton = null)
        {
            m_Data = hand;

            // Set up the tab fx if need be
            SetTabFx();

            m_Buttons = new List<RectButton>();
            for (int i = 0; i < m_Data.ButtonPaths.Count; i++)
            {
                RectButton button = GetButton(m_Data.ButtonPaths[i]);
                if (button != null)
                {
                    AddButton(m_Data.ButtonPaths[i]);
                }
                else
                {
                    Debug.LogError(m_Data.Id + ": Could not find button at path: " + m_Data.ButtonPaths[i]);
                }
            }


            // The override replaces the first found button: that one is untagged and loses its
            // listeners, then the override goes in at index 0 and is tagged and listened to as in
            // AddButton, except that the options test reads the first path and an empty path list
            // counts as not options.
            if (overrideButton != null)
            {
                // Add the override at the beginning of the list
                if (m_Buttons.Count > 0)
                {
                    RectButton old = m_Buttons[0];
                    old.tag = "Untagged";
                    old.OnTap.End.RemoveListener(OnBtnEvent);
                    old.OnDrag.Begin.RemoveListener(OnBtnEvent);
                    m_Buttons.RemoveAt(0);
                }
                m_Buttons.Insert(0, overrideButton);
                // Tag the new button and register its listener as AddButton does
                PrefabSingleton<ButtonManager>.Instance.SetCurrentTag("Tutorial");
                overrideButton.SetTag("Tutorial");
                if (m_Data.Type == TutorialHandType.Swipe || m_Data.Type == TutorialHandType.DragDrop)
                {
                    overrideButton.OnDrag.Begin.AddListener(OnBtnEvent);
                }
                else if (m_Data.ButtonPaths.Count == 0 || !IsPathOptions(m_Data.ButtonPaths[0]))
                {
                    overrideButton.OnTap.End.AddListener(OnBtnEvent);
                }
            }

            // With no buttons at all, the hand is neither moved under a new parent nor offset.
            if (m_Buttons.Count > 0)
            {
                // If no parent given, set to child of button
                bool useParent = !string.IsNullOrEmpty(m_Data.ParentPath());
                Transform parent = GetPath(m_Data.ParentPathType).Find(m_Data.ParentPath());
                if (parent != null)
                {
                    Transform p = useParent ? parent : m_Buttons[0].transform;
                    transform.SetParent(p, false);
                }
                else
                {
                    Debug.LogError(m_Data.Id + ": Could not find parent path: " + m_Data.ParentPath());
                }

                RectTransform rect = transform.GetRect();
                // The offset is taken relative to whichever parent was chosen above.
                rect.anchoredPosition = hand.Offset;
            }

            // Clear the list after setting up the scene; don't need them anymore     
            m_Data.ClearButtonNames();
            PlayFx();
            // As the last sibling, the hand is drawn above the other children of its parent.
            transform.SetAsLastSibling();
        }

        private void SetTabFx()
        {
            if (m_Data.TabFx != TutorialFxType.None)
            {
                foreach (string name in m_Data.ButtonPaths)
                {
                    if (!IsPathOptions(name))
                    {
                        m_TabFx.Add(TutorialFx.TabFx(name, m_Data.ButtonPathType, m_Data.TabFx));
                    }
                }
            }
        }

        private RectButton GetButton(string name)
        {
            bool environment = m_Data.ButtonPathType == TutorialPathType.Environment;
            bool options = IsPathOptions(name);
            // Options buttons are looked up under the HUD when the hand's path type is
            // Environment; every other case uses the hand's own path type.
            TutorialPathType type = options && environment ? TutorialPathType.Hud : m_Data.ButtonPathType;
            Transform parent = GetPath(type);
            return parent != null ? parent.FindComponent<RectButton>(name) : null;
        }

        private Transform GetPath(TutorialPathType type)
        {
            switch (type)
            {
                case TutorialPathType.Hud:          return MonoSingleton<SceneController>.Instance.Hud.transform;
                case TutorialPathType.Dialog:       return CanvasSingleton<Dialogger>.Instance.transform;
                case TutorialPathType.Environment:  return MonoSingleton<SceneController>.Instance.Environment.transform;
                // Unknown types give null, which GetButton turns into a missing button.
                default:                            return null;
            }
        }

        private void AddButton(string path)
        {
            RectButton button = GetButton(path);
            if (button != null)
            {
                // The manager's current tag and the button's tag are both set to Tutorial; Close
                // clears both.
                PrefabSingleton<ButtonManager>.Instance.SetCurrentTag("Tutorial");
                button.tag = "Tutorial";
                if (m_Data.Type == TutorialHandType.Swipe || m_Data.Type == TutorialHandType.DragDrop)
                {
                    button.OnDrag.Begin.AddListener(OnBtnEvent);
                }
                else if (!IsPathOptions(path))
                {
                    button.OnTap.End.AddListener(OnBtnEvent);
                }
                m_Buttons.Add(button);
            }
            else
            {
                Debug.LogError(m_Data.Id + ": Could not find button at path: " + path);
            }
        }

        private bool IsPathOptions(string path)
        {
            // A substring test, so a path such as Hud/Timer/Button/Icon also counts as an options
            // path.
            return OptionPaths.FindAll(p => path.Contains(p)).Count > 0;
        }

        #endregion Private Methods

        #region Public Methods

        #region Fx Methods

        private void PlayFx()
        {
            m_Data.Fx.ForEach(f => PrefabSingleton<TutorialManager>.Instance.PlayFx(f));
            m_TabFx.ForEach(f => PrefabSingleton<TutorialManager>.Instance.PlayFx(f));
        }

        private void StopFx()
        {
            m_Data.Fx.ForEach(f => PrefabSingleton<TutorialManager>.Instance.StopFx(f.Type));
            m_TabFx.ForEach(f => PrefabSingleton<TutorialManager>.Instance.StopFx(f.Type));
            m_TabFx.Clear();
        }

        #endregion Fx Methods

        public void Close()
        {
            StopFx();
            m_Buttons.ForEach(b =>
            {
                b.tag = "Untagged";
                b.OnTap.End.RemoveListener(OnBtnEvent);
                b.OnDrag.Begin.RemoveListener(OnBtnEvent);
            });
            PrefabSingleton<ButtonManager>.Instance.ClearCurrentTag("Tutorial");
            Destroy(gameObject);
        }

        #endregion Public Methods

        #region Event Handlers

        private void OnBtnEvent(Interaction eventData)
        {
            // Any tracked button event closes every hand through TutorialManager, not only this
            // one.
            PrefabSingleton<TutorialManager>.Instance.CloseHands();
        }

        #endregion Event Handlers
    }
}
