using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Base class for menu effects. It provides optional auto-start behaviour, chosen in the inspector,
/// that runs from Start.
/// </summary>
public abstract class UiEffect : MonoBehaviour
{
    //*****************************************************************************
    // Types
    //*****************************************************************************
    #region Types

    public enum AutoPlayMode
    {
        /// <summary>
        /// None leaves the effect idle until code plays it.
        /// </summary>
        None,
        Play,
        Loop,
        /// <summary>
        /// Cycle replays after a random wait between m_CycleMin and m_CycleMax, then repeats.
        /// </summary>
        Cycle,
        Delay,
        /// <summary>
        /// DelayLoop waits m_Delay seconds once, then loops continuously.
        /// </summary>
        DelayLoop
    }

    #endregion

    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    [SerializeField]
    private bool m_DestroyOnComplete;

    [SerializeField]
    private AutoPlayMode m_AutoPlay;

    [SerializeField]
    private float m_CycleMin = 4f;

    [SerializeField]
    private float m_CycleMax = 20f;

    [SerializeField]
    private float m_Delay = 30f;

    #endregion

    //*****************************************************************************
    // Properties
    //*****************************************************************************
    #region Properties

    /// <summary>
    ///     TRUE to destroy when finished, FALSE to deactive
    /// </summary>
    public bool DestroyOnComplete
    {
        get { return m_DestroyOnComplete; }
        set { m_DestroyOnComplete = value; }
    }

    /// <summary>
    ///     Indicates whether or not this effect is still playing
    /// </summary>
    public abstract bool IsPlaying { get; }

    #endregion

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called before the first frame update
    /// </summary>
    protected virtual void Start()
    {
        switch (m_AutoPlay)
        {
            case AutoPlayMode.Play:
                Play();
                break;
            case AutoPlayMode.Loop:
                Loop();
                break;
            case AutoPlayMode.Cycle:
                Cycle();
                break;
            case AutoPlayMode.Delay:
                // Wrapped in a lambda so the no-argument Play overload is the one called.
                this.WaitFor(m_Delay, () => { Play(); });
                break;
            case AutoPlayMode.DelayLoop:
                this.WaitFor(m_Delay, () => { Loop(); });
                break;
        }
    }

    #endregion

    //*****************************************************************************
    // Public Methods
    //*****************************************************************************
    #region Public

    /// <summary>
    ///     Play the effect with no callback
    /// </summary>
    public void Play()
    {
        Play(null);
    }

    /// <summary>
    ///     Play the effect and it again after a random interval
    /// </summary>
    public void Cycle()
    {
        // The random wait comes before each play, so the first play is also delayed. Each play
        // then schedules the next cycle.
        this.WaitFor(Utilities.GetRandom(m_CycleMin, m_CycleMax), () => { Play(Cycle); });
    }

    #endregion

    //*****************************************************************************
    // Abstract Methods
    //*****************************************************************************
    #region Abstract

    /// <summary>
    ///     Play the effect
    /// </summary>
    /// <param name="callback">Post particle callback</param>
    public abstract void Play(Action callback);

    /// <summary>
    ///     Play the effect on loop
    /// </summary>
    public abstract void Loop();

    /// <summary>
    ///     Stop playing the effect
    /// </summary>
    public abstract void Stop();

    #endregion
}
