/*
 * Multi-touch tap detector that works only while its Timer exists and is enabled. Each touch that
 * begins is hit-tested through ButtonManager's 2D controller. If the first hit has the "Player"
 * tag, the Hit event is raised and that hit box shrinks. If it is named "BtnInput", Miss is raised
 * instead. Any touch ending restores every shrunk hit box at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LanbeTia.Unity.Mmaf;

public class MultiTapButton : MonoBehaviour
{
    public event Action<Transform, Vector3> Hit = (Transform arg1, Vector3 arg2) => { };
    public event Action Miss = () => { };

    /// <summary>
    /// Scaling by this value and later by its inverse (about 1.0526) gives back the original size.
    /// </summary>
    private const float PressedScale = 0.95f;

    private Timer m_Timer;
    private List<Collider> m_Hitboxes;

    private void Awake()
    {
        m_Hitboxes = new List<Collider>();
    }

    public void Initialise(Timer timer)
    {
        m_Timer = timer;
    }

    private void Update()
    {
        if (m_Timer != null && m_Timer.IsEnabled)
        {
            int count = Input.touchCount;
            for (int idx = 0; idx < count; ++idx)
            {
                Touch touch = Input.GetTouch(idx);
                if (touch.phase == TouchPhase.Began)
                    CheckButtonHit(touch.position);
                else if (touch.phase == TouchPhase.Ended)
                    OnButtonsEnded();
            }
        }
    }

    private void CheckButtonHit(Vector3 position)
    {
        List<RaycastHit> hits = ButtonManager.Instance.RaycastAtPosition(true, position);
        if (hits.Count > 0)
        {
            // Only the first hit is checked; later hits behind it are ignored.
            Transform hit = hits[0].transform;
            if (hit.gameObject.CompareTag("Player"))
            {
                Hit.AttemptInvoke(hit, position);

                Collider col = hits[0].collider;
                SetScale(col, PressedScale);
                // The same collider can be added once per touch; each entry is scaled back once,
                // so sizes still match after release.
                m_Hitboxes.Add(col);
            }
            else if (hit.name == "BtnInput")
                Miss.AttemptInvoke();
        }
    }

    private void OnButtonsEnded()
    {
        m_Hitboxes.ForEach(h =>
        {
            SetScale(h, 1f / PressedScale);
        });

        m_Hitboxes.Clear();
    }

    private void SetScale(Collider hitbox, float scale)
    {
        RectTransform rect = hitbox.GetRect();
        // The visual and the collider are scaled together so the hit area keeps matching the
        // shrunk graphic.
        rect.localScale = rect.localScale * scale;

        SphereCollider sc = hitbox as SphereCollider;
        BoxCollider bc = hitbox as BoxCollider;
        // Colliders that are neither spheres nor boxes have only their transform scaled.
        if (sc != null)
        {
            sc.center *= scale;
            sc.radius *= scale;
        }
        else if (bc != null)
        {
            bc.center *= scale;
            bc.size *= scale;
        }
    }
}
