/*
 * Shows a rewarded equipment item on a fighter model with its own camera. Initialise shows a
 * loader, loads an animator controller and equips the variant. Once the item is equipped, it plays
 * the matching animation, points the camera at the item and hides the loader. Two static tables
 * map equipment types and layers to camera poses and animation names; each is searched in order
 * and the first match wins. Each instance takes the lowest free index among active instances and
 * shifts itself 100 units along x per index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardEquipment : MonoBehaviour
{
    private RewardEquipper    m_Equipper;
    private RotateObject      m_Rotater;
    private Transform         m_Transform;
    private GameObject        m_Loader;
    private Transform         m_Camera;
    private int               m_Index;

    /// <summary>
    /// True once the loader object is no longer active in the hierarchy, which Initialise arranges
    /// after equipping finishes.
    /// </summary>
    public bool Loaded { get { return !m_Loader.activeInHierarchy; } }

    /// <summary>
    /// Searched with List.Find, so an item matching two entries uses the earlier one. Type entries
    /// keep None in Layers and layer entries keep None in Types, so none of these matches a null
    /// product; Awake appends an unfiltered entry for that case. The head types and the face tattoo
    /// layer share one pose.
    /// </summary>
    private static readonly List<EquipmentCameraLocation> CameraLocations = new List<EquipmentCameraLocation>
    {
        new EquipmentCameraLocation
        (
            new Vector3(-.5f, 65f, 55f),
            Quaternion.Euler(0f,180f,0f),

            EquipmentType.O2Trainer,
            EquipmentType.BaseballHat,
            EquipmentType.Beanie,
            EquipmentType.HeadGear,
            EquipmentType.ElevationMask,
            EquipmentType.Mullet,
            EquipmentType.Afro,
            EquipmentType.Bushy,
            EquipmentType.Shaved,
            EquipmentType.CornRows,
            EquipmentType.Spiky,
            EquipmentType.Monk,
            EquipmentType.Pony,
            EquipmentType.SideParting,
            EquipmentType.Short,
            EquipmentType.BigFull,
            EquipmentType.Bravo,
            EquipmentType.CloseFull,
            EquipmentType.CloseGoatee,
            EquipmentType.FullGoatee,
            EquipmentType.Soul,
            EquipmentType.AsianMoustache,
            EquipmentType.BigFullChops,
            EquipmentType.BigFullPI,
            EquipmentType.BigFullWolf,
            EquipmentType.Chinstrap,
            EquipmentType.CloseFullChinny,
            EquipmentType.CloseFullSides,
            EquipmentType.CloseThinMoustache,
            EquipmentType.SoulLong,
            EquipmentType.Twirl,
            EquipmentType.VikingChin,
            EquipmentType.VikingLong,
            EquipmentType.Bandana,
            EquipmentType.Beret,
            EquipmentType.BlindFold,
            EquipmentType.Daredevil,
            EquipmentType.EyePatch,
            EquipmentType.Glasses,
            EquipmentType.HockeyMask,
            EquipmentType.Necker,
            EquipmentType.Shades,
            EquipmentType.Goggles,
            EquipmentType.AfroBunches,
            EquipmentType.BandanaHair,
            EquipmentType.BigMohawk,
            EquipmentType.SmallMohawk,
            EquipmentType.Guile,
            EquipmentType.BruceLee,
            EquipmentType.Marine,
            EquipmentType.TopKnot
        ),

        new EquipmentCameraLocation
        (
            new Vector3(-.5f, 65f, 55f),
            Quaternion.Euler(0f,180f,0f),
            EquipmentLayer.FaceTattoo
        ),

        new EquipmentCameraLocation
        (
            new Vector3(6.5f, 50f, 75f),
            Quaternion.Euler(0f,185f,0f),

            EquipmentType.GiTopSleeved,
            EquipmentType.GiTopSleeveless,
            EquipmentType.Vest,
            EquipmentType.RashGuardShort,
            EquipmentType.RashGuardLong,
            EquipmentType.TeeShirt,
            EquipmentType.HoodieSleeved,
            EquipmentType.HoodieSleeveless,
            EquipmentType.SweatshirtSleeved,
            EquipmentType.SweatshirtSleeveless,
            EquipmentType.TracksuitTop,
            EquipmentType.GiRolled,
            EquipmentType.GiRipped
        ),

        new EquipmentCameraLocation
        (
            new Vector3(6.5f, 50f, 75f),
            Quaternion.Euler(0f,185f,0f),

            EquipmentType.GlovesFingerless,
            EquipmentType.ThaiWraps,
            EquipmentType.HandWraps,
            EquipmentType.ArmWraps,
            EquipmentType.ElbowWraps
        ),

        new EquipmentCameraLocation
        (
            new Vector3(0f,56f,128f),
            Quaternion.Euler(17f,180f,0f),

            EquipmentType.TudoShorts,
            EquipmentType.BoardShorts,
            EquipmentType.KickboxingPants,
            EquipmentType.ThaiShorts,
            EquipmentType.Leggings,
            EquipmentType.GiPants,
            EquipmentType.KneeSupports,
            EquipmentType.AnkleSupports,
            EquipmentType.ShinArmour1,
            EquipmentType.ShinArmour2,
            EquipmentType.ShinArmour3,
            EquipmentType.ShinArmour4,
            EquipmentType.LegWraps,
            EquipmentType.Undies
        ),

        new EquipmentCameraLocation
        (
            new Vector3(0f,46f,178f),
            Quaternion.Euler(5f,180f,0f),
            EquipmentLayer.BodyTattoo
        ),
    };

    /// <summary>
    /// Uses the same ordering and matching rules as CameraLocations, pairing each group with an
    /// animator state name; the head types and the face tattoo layer share the head state.
    /// </summary>
    private static readonly List<EquipmentAnimation> Animations = new List<EquipmentAnimation>
    {
        new EquipmentAnimation
        (
            "EquipmentReward_Head",

            EquipmentType.O2Trainer,
            EquipmentType.BaseballHat,
            EquipmentType.Beanie,
            EquipmentType.HeadGear,
            EquipmentType.ElevationMask,
            EquipmentType.Mullet,
            EquipmentType.Afro,
            EquipmentType.Bushy,
            EquipmentType.Shaved,
            EquipmentType.CornRows,
            EquipmentType.Spiky,
            EquipmentType.Monk,
            EquipmentType.Pony,
            EquipmentType.SideParting,
            EquipmentType.Short,
            EquipmentType.BigFull,
            EquipmentType.Bravo,
            EquipmentType.CloseFull,
            EquipmentType.CloseGoatee,
            EquipmentType.FullGoatee,
            EquipmentType.Soul,
            EquipmentType.AsianMoustache,
            EquipmentType.BigFullChops,
            EquipmentType.BigFullPI,
            EquipmentType.BigFullWolf,
            EquipmentType.Chinstrap,
            EquipmentType.CloseFullChinny,
            EquipmentType.CloseFullSides,
            EquipmentType.CloseThinMoustache,
            EquipmentType.SoulLong,
            EquipmentType.Twirl,
            EquipmentType.VikingChin,
            EquipmentType.VikingLong,
            EquipmentType.Bandana,
            EquipmentType.Beret,
            EquipmentType.BlindFold,
            EquipmentType.Daredevil,
            EquipmentType.EyePatch,
            EquipmentType.Glasses,
            EquipmentType.HockeyMask,
            EquipmentType.Necker,
            EquipmentType.Shades,
            EquipmentType.Goggles,
            EquipmentType.AfroBunches,
            EquipmentType.BandanaHair,
            EquipmentType.BigMohawk,
            EquipmentType.SmallMohawk,
            EquipmentType.Guile,
            EquipmentType.BruceLee,
            EquipmentType.Marine,
            EquipmentType.TopKnot
        ),

        new EquipmentAnimation
        (
            "EquipmentReward_Head",
            EquipmentLayer.FaceTattoo
        ),

        new EquipmentAnimation
        (
            "EquipmentReward_Torso",

            EquipmentType.GiTopSleeved,
            EquipmentType.GiTopSleeveless,
            EquipmentType.Vest,
            EquipmentType.RashGuardShort,
            EquipmentType.RashGuardLong,
            EquipmentType.TeeShirt,
            EquipmentType.HoodieSleeved,
            EquipmentType.HoodieSleeveless,
            EquipmentType.SweatshirtSleeved,
            EquipmentType.SweatshirtSleeveless,
            EquipmentType.TracksuitTop,
            EquipmentType.GiRolled,
            EquipmentType.GiRipped
        ),

        new EquipmentAnimation
        (
            "EquipmentReward_Gloves",

            EquipmentType.GlovesFingerless,
            EquipmentType.ThaiWraps,
            EquipmentType.HandWraps,
            EquipmentType.ArmWraps,
            EquipmentType.ElbowWraps
        ),

        new EquipmentAnimation
        (
            "EquipmentReward_Legs",

            EquipmentType.TudoShorts,
            EquipmentType.BoardShorts,
            EquipmentType.KickboxingPants,
            EquipmentType.ThaiShorts,
            EquipmentType.Leggings,
            EquipmentType.GiPants,
            EquipmentType.KneeSupports,
            EquipmentType.AnkleSupports,
            EquipmentType.ShinArmour1,
            EquipmentType.ShinArmour2,
            EquipmentType.ShinArmour3,
            EquipmentType.ShinArmour4,
            EquipmentType.LegWraps,
            EquipmentType.Undies
        ),

        new EquipmentAnimation
        (
            "EquipmentReward_Body",
            EquipmentLayer.BodyTattoo
        ),
    };

    protected virtual void Awake()
    {
        m_Equipper   = GetComponentInChildren<RewardEquipper>();
        // The rotation component sits on the equipper's object, not on this one.
        m_Rotater    = m_Equipper.GetComponent<RotateObject>();
        m_Transform  = transform;
        // The first Canvas found below acts as the loading indicator, and its active state is what
        // Loaded reports.
        m_Loader     = GetComponentInChildren<Canvas>().gameObject;
        // The first child Camera's local pose becomes the unfiltered location appended below.
        m_Camera     = GetComponentInChildren<Camera>().transform;

        // The list is static, so this appends to the shared table after every filtered entry. It
        // is an unfiltered entry, the kind SetCameraToLocation(null) needs, and Find returns the
        // first such entry in the list.
        CameraLocations.Add(new EquipmentCameraLocation(m_Camera.localPosition, m_Camera.localRotation));
        m_Index = GetRewardEquipmentIndex();
        // Moves this instance 100 units per index along its local x axis, so instances with
        // different indices sit apart; for example, index 2 moves 200 units.
        m_Transform.Translate(m_Index * 100, 0, 0);
    }

    public void Destroy()
    {
        // Destroys the whole object this component is on, not only the component; Unity carries
        // this out at the end of the frame.
        UnityEngine.Object.Destroy(gameObject);
    }

    public void ToggleLoader(bool state)
    {
        this.SetActive(true);
        // The model's rotation is reset on every toggle, and hiding the loader also hides the
        // equipper.
        m_Rotater.ResetRotation();
        m_Loader.SetActive(state);

        if(!state)
        {
            m_Equipper.SetActive(false);
        }
    }

    public void Initialise(BrowseableVariant variant, Action callback)
    {
        // The camera goes to the unfiltered location and rotation stays off until equipping
        // completes, while the loader covers the model.
        SetCameraToLocation(null);
        m_Rotater.enabled = false;
        ToggleLoader(true);

        // The equipper keeps its own layer while loading and is moved to this object's layer once
        // equipped.
        m_Equipper.SetLayer(m_Equipper.gameObject.layer);
        m_Equipper.SetActive(true);

        AnimatorType type = AnimatorType.EquipmentReward;
        // Holding R while initialising loads the Rewards animator instead of EquipmentReward.
        if (Input.GetKey(KeyCode.R)) {type = AnimatorType.Rewards;}
        
        // The callbacks run in this order: controller load, then equip, then animation, camera,
        // layer, loader hide and rotation enable, and finally the caller's callback.
        FighterController.LoadAnimatorController(type, controller =>
        {
            m_Equipper.Equip(controller, variant, animator =>
            {
                PlayAnimatorFor(variant.Equipment, animator);
                SetCameraToLocation(variant.Equipment);
                m_Equipper.SetLayer(gameObject.layer);
                m_Loader.SetActive(false);

                m_Rotater.enabled = true;
                callback.AttemptInvoke();
            });
        });
    }

    private void PlayAnimatorFor(EquipmentProduct equipment, Animator animator)
    {
        // The state from the first entry matching the equipment is played.
        EquipmentAnimation anim = Animations.Find(a => a.Matches(equipment));
        animator.Play(anim.AnimationName);
    }

    private void SetCameraToLocation(EquipmentProduct equipment)
    {
        // For a product, the first filtered entry matching its type or layer wins; for null, only
        // an unfiltered entry qualifies.
        EquipmentCameraLocation location = CameraLocations.Find(l => l.Matches(equipment));
        m_Camera.localPosition = location.Position;
        m_Camera.localRotation = location.Rotation;
    }

    private int GetRewardEquipmentIndex()
    {
        // Runs in Awake, where this instance's own m_Index is still 0. FindObjectsOfType returns
        // only active objects, so inactive instances reserve no index.
        List<RewardEquipment> equipment = FindObjectsOfType<RewardEquipment>().ToList();

        equipment.Sort((x, y) => x.m_Index.CompareTo(y.m_Index));
        // This instance is removed so that only the other instances' indices count.
        equipment.Remove(this);

        // In the sorted list, the first position whose index differs from its position is free.
        // Example: indices 0, 1, 3 give 2, and indices 0, 1, 2 give 3, the count.
        for (int i = 0; i < equipment.Count; ++i)
        {
            if (i != equipment[i].m_Index) {return i;}
        }

        return equipment.Count;
    }
}
