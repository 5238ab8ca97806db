/*
 * Settings dialog with three toggles: music, sound effects and battery saving. Awake looks up
 * child controls by path, and Start sets each toggle from the current audio mute state or the
 * game's battery setting. Button handlers read the toggle's Active flag and pass it to private
 * methods. These mute or unmute the audio channels, save the choice through GameState and restart
 * music or ambiance for the current HUD screen. An optional PvP info panel stays hidden until
 * EnablePvpInfo is called.
 */
using LanbeTia.Mobile;
using LanbeTia.Sounds;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SettingsDialog : Dialog
{
  private ToggleButton m_BtnSound;

  private ToggleButton m_BtnMusic;

  private ToggleButton m_BtnBattery;

  private Text m_TxtBtnSecondary;

  private Transform m_PvPInfo;



  protected override void Awake()
  {
    base.Awake();
    m_BtnSound = m_Transform.FindComponent<ToggleButton>("BtnSound");
    m_BtnMusic = m_Transform.FindComponent<ToggleButton>("BtnMusic");
    m_BtnBattery = m_Transform.FindComponent<ToggleButton>("BtnBattery");
    m_TxtBtnSecondary = m_Transform.FindComponent<Text>("BtnSecondary/Txt");
    m_PvPInfo = m_Transform.FindChild("PvpInfo");

    // The PvP panel is optional in the layout; when present it starts hidden.
    if (m_PvPInfo != null)
    m_PvPInfo.SetActive(false);
  }



  protected override void Start()
  {
    base.Start();
    m_BtnMusic.SetToggle(IsMusicOn(), true);
    m_BtnSound.SetToggle(IsSoundOn(), true);
    m_BtnBattery.SetToggle(Game.Instance.BatterySaving, true);
  }



  public void SetBtnSecondaryText(string key)
  {
    // A key of "share" becomes the localisation key "dialog-share-button".
    m_TxtBtnSecondary.LocaliseText("dialog-" + key + "-button");
  }



  private bool IsMusicOn()
  {
    return !Audio.Instance.IsMuted(Audio.Type.Music);
  }



  private bool IsSoundOn()
  {
    // Only the SFX channel is read, though ToggleSound mutes four channels together.
    return !Audio.Instance.IsMuted(Audio.Type.SFX);
  }



  private void ToggleMusic(bool state)
  {
    // The toggle's Active flag means "on", so it is inverted to get the mute flag.
    bool mute = !state;
    Audio.Instance.SetMute(Audio.Type.Music, mute);
    GameState.SetMusicState(mute);

    if (!mute)
    {
      // On unmute the track is chosen by the HUD's type name and started after the frame ends.
      this.WaitForEndOfFrame(() =>
      {
        var song = SceneManager.Instance.Hud.GetType().Name;
        MusicMan.Instance.ToScreen(song, null);
      });
    }
  }



  private void ToggleSound(bool state)
  {
    bool mute = !state;
    Audio.Instance.SetMute(Audio.Type.Commentary, mute);
    Audio.Instance.SetMute(Audio.Type.Ambiance, mute);
    Audio.Instance.SetMute(Audio.Type.Voice, mute);
    Audio.Instance.SetMute(Audio.Type.SFX, mute);
    GameState.SetSFXState(mute);

    if (mute)
    {
      // Sounds already playing are deleted so muting takes effect at once.
      Audio.Instance.DeleteAllSounds(Audio.Type.SFX);
    }

    if (!mute)
    {
      this.WaitForEndOfFrame(() =>
      {
        var location = SceneManager.Instance.Hud.GetType().Name;
        AmbianceManager.Instance.ToScreen(location);
      });
    }
  }



  public void OnBtnMusic(Interaction eventData)
  {
    // Expects the pressed button to be a ToggleButton; Active is read after the press has changed
    // it.
    var btn = eventData.Button as ToggleButton;
    ToggleMusic(btn.Active);
  }



  public void OnBtnSound(Interaction eventData)
  {
    var btn = eventData.Button as ToggleButton;
    ToggleSound(btn.Active);
  }



  public void OnBtnBattery(Interaction eventData)
  {
    var btn = eventData.Button as ToggleButton;
    Game.Instance.ToggleBatteryMode(btn.Active);
  }


    public void EnablePvpInfo ()
    {
        if (m_PvPInfo != null)
            m_PvPInfo.SetActive (true);
    }

}
