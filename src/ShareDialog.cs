/*
 * Dialog that browses the saved screenshots and shares one through the device share sheet, paying
 * a one-time reward. Start blocks all input and shows a spinner while screenshots load
 * asynchronously. The callback then shows the first image or an empty message and enables swipe or
 * arrow navigation only when there is more than one image. Navigation moves m_CurrentIndex, loads
 * the next image into a second Image and plays a slide animation before the main image is updated.
 * OnDestroy frees the loaded textures and sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareDialog : Dialog
{
  private RectButton m_BtnShare;

  private RectButton m_BtnSwipe;

  private RectButton m_BtnRight;

  private RectButton m_BtnLeft;

  private RectTransform m_RectImages;

  private Image m_ImgSpinner;

  private Image m_ImgMain;

  private Image m_ImgNext;

  private Text m_TxtEmpty;

  private List<Screenshot> m_Screenshots;

  /// <summary>
  /// Index into m_Screenshots of the image shown; ChangeImage moves it and OnBtnPrimary shares the
  /// image at it.
  /// </summary>
  private int m_CurrentIndex;



  protected override void Awake()
  {
    base.Awake();

    var rectScreen = m_Transform.FindRect("Screenshot");
    var rectMask = rectScreen.FindRect("BtnSwipe/Mask");
    m_RectImages = rectMask.FindRect("Image");

    m_BtnShare = m_Transform.FindComponent<RectButton>("BtnShare");
    m_BtnSwipe = rectScreen.FindComponent<RectButton>("BtnSwipe");
    m_BtnRight = rectScreen.FindComponent<RectButton>("BtnRight");
    m_BtnLeft = rectScreen.FindComponent<RectButton>("BtnLeft");
    m_ImgSpinner = rectMask.FindComponent<Image>("ImgSpinner");
    m_ImgMain = m_RectImages.FindComponent<Image>("ImgMain");
    m_ImgNext = m_RectImages.FindComponent<Image>("ImgNext");
    m_TxtEmpty = rectMask.FindComponent<Text>("TxtEmpty");
  }



  protected override void Start()
  {
    base.Start();
    UpdateShareButton();

    // Leaves the spinner on, with images and the empty text hidden, until loading finishes.
    ToggleEmpty(false);
    ToggleImages(false);
    // Input stays blocked until the load callback fires.
    ButtonManager.Instance.ToggleInput(false);

    Screenshotter.Instance.LoadScreenshots((List<Screenshot> screenshots) =>
    {
      ButtonManager.Instance.ToggleInput(true);
      // A cloned list is kept; OnDestroy destroys its textures and sprites.
      m_Screenshots = screenshots.Clone();

      if (m_Screenshots.Count > 0)
      {
        ToggleImages(true);
        UpdateMainImage();
      }
      else
      {
        ToggleEmpty(true);
      }

      // With a single screenshot it is shown but swipe and arrows are disabled; with zero the
      // empty text shows and they are disabled too.
      var multipleImages = m_Screenshots.Count > 1;
      m_BtnSwipe.ToggleInteractable(multipleImages);
      m_BtnRight.SetActive(multipleImages);
      m_BtnLeft.SetActive(multipleImages);
    });
  }



  private void OnDestroy()
  {
    m_Screenshots.ForEach(s =>
    {
      // Destroy the texture and the sprite to ensure all RAM is freed
      Destroy(s.Sprite.texture);
    });

    // Textures are destroyed in a first pass, then the sprites built on them in a second pass.
    m_Screenshots.ForEach(s =>
    {
      Destroy(s.Sprite);
    });

    // Releases any assets left unreferenced after the destroys.
    Resources.UnloadUnusedAssets();
  }



  private void ToggleImages(bool state)
  {
    m_ImgSpinner.SetActive(!state);
    m_RectImages.SetActive(state);
    // The empty message is hidden whenever images are toggled, whichever way.
    m_TxtEmpty.SetActive(false);
  }



  private void ToggleEmpty(bool state)
  {
    m_ImgSpinner.SetActive(!state);
    m_RectImages.SetActive(!state);
    m_TxtEmpty.SetActive(state);
  }



  private void UpdateImage(Image image)
  {
    image.sprite = m_Screenshots[m_CurrentIndex].Sprite;
  }



  private void UpdateMainImage()
  {
    UpdateImage(m_ImgMain);
  }



  private void UpdateNextImage()
  {
    UpdateImage(m_ImgNext);
  }



  private void ChangeImage(string animName, int direction)
  {
    ButtonManager.Instance.ToggleInput(false);
    // The index moves before the animation so ImgNext already shows the target image while it
    // slides in.
    m_CurrentIndex = m_Screenshots.GetNextIndex(m_CurrentIndex, direction);
    UpdateNextImage();

    // ImgMain is swapped to the same sprite only when the animation ends, and input is blocked
    // until then.
    m_Animation.Play(animName, () =>
    {
      ButtonManager.Instance.ToggleInput(true);
      UpdateMainImage();
    });
  }



  private void UpdateShareButton()
  {
    var reference = GameState.User.FirstTime;
    var hadShareReward = reference.HadShareReward;

    // Before the reward the primary button is shown, and afterwards the share button; exactly one
    // of the two is visible.
    m_BtnPrimary.SetActive(!hadShareReward);
    m_BtnShare.SetActive(hadShareReward);
  }



  public void OnBtnSwipe(Interaction eventData)
  {
    var direction = ScrollUtility.GetDirection(eventData.TotalDeltaPos, ScrollDirection.Horizontal);

    // A leftward swipe shows the next image and a rightward swipe shows the previous one, as on a
    // phone gallery.
    if (direction == Direction.Left)
    {
      OnBtnRight(eventData);
    }
    else if (direction == Direction.Right)
    {
      OnBtnLeft(eventData);
    }
  }



  public void OnBtnRight(Interaction eventData)
  {
    ChangeImage("NextScreen", 1);
  }



  public void OnBtnLeft(Interaction eventData)
  {
    ChangeImage("PrevScreen", -1);
  }



  public override void OnBtnPrimary(Interaction eventData)
  {
    if (m_Screenshots.Count > 0)
    {
      ButtonManager.Instance.ToggleInput(false);
      var screenshot = m_Screenshots[m_CurrentIndex];
      Device.Instance.ShowShareSheet(screenshot.FilePath);

      // Input returns after one second and the reward is judged then.
      this.WaitFor(1f, () =>
      {
        ButtonManager.Instance.ToggleInput(true);
        var reference = GameState.User;
        var firstTime = reference.FirstTime;
        var hadShareReward = firstTime.HadShareReward;

        if (!hadShareReward)
        {
          // The player hasn't received their HardReward yet, hand one out
          reference.Hard.Add(10);
          Singleton<MMAFAnalytics>.Instance.ShareButton(true, 10);
        }
        else
        {
          // The player has already received their HardReward, no reward for posting multiple times.
          Singleton<MMAFAnalytics>.Instance.ShareButton(false, 0);
        }

        // Marks the reward as taken, so later shares log a 0 reward and the buttons swap.
        firstTime.FinishShareReward();
        UpdateShareButton();
      });
    }
  }
}
