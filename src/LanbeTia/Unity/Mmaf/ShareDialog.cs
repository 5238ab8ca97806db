using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Dialog that lets the player page through saved screenshots and share the current one, paying
	/// premium currency the first time a share completes.
	/// </summary>
	public class ShareDialog : Dialog
	{
    private RectButton m_BtnShare;
    private RectButton m_BtnSwipe;
    private RectButton m_BtnRight;
    private RectButton m_BtnLeft;

    // Images
    private RectTransform m_RectImages;
    private Image m_ImgSpinner;
    private Image m_ImgMain;
    private Image m_ImgNext;
    private Text m_TxtEmpty;

    private List<Screenshot> m_Screenshots;
    /// <summary>
    /// Index into m_Screenshots; it stays 0 until a swipe or arrow press moves it.
    /// </summary>
    private int m_CurrentIndex;

    /////////////////
    // OVERRIDES 
    /////////////////

    protected override void Awake()
    {
      base.Awake();

      RectTransform rectScreenshot = m_Transform.FindRect("Screenshot");

      RectTransform rectImageMask = rectScreenshot.FindRect("BtnSwipe/Mask");
      m_RectImages = rectImageMask.FindRect("Image");
      
      m_BtnShare = m_Transform.FindComponent<RectButton>("BtnShare");
      m_BtnSwipe = rectScreenshot.FindComponent<RectButton>("BtnSwipe");
      m_BtnRight = rectScreenshot.FindComponent<RectButton>("BtnRight");
      m_BtnLeft = rectScreenshot.FindComponent<RectButton>("BtnLeft");
      m_ImgSpinner = rectImageMask.FindComponent<Image>("ImgSpinner");
      m_ImgMain = m_RectImages.FindComponent<Image>("ImgMain");
      m_ImgNext = m_RectImages.FindComponent<Image>("ImgNext");
      m_TxtEmpty = rectImageMask.FindComponent<Text>("TxtEmpty");
    }

    protected override void Start()
    {
      base.Start();

      SetTitle("share");

      UpdateShareButton();

      // The spinner stays visible until the screenshots have loaded, because both toggles show it
      // when passed false.
      ToggleEmpty(false);
      ToggleImages(false);

      // Input stays off while screenshots load, so no handler can index m_Screenshots before the
      // callback assigns it.
      ButtonManager.Instance.ToggleInput(false);
      Screenshotter.Instance.LoadScreenshots(screenshots =>
      {
        ButtonManager.Instance.ToggleInput(true);

        // Clone gives the dialog its own list, since OnDestroy destroys every sprite and texture
        // in it.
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

        // With zero or one screenshot, swiping and the arrows are disabled, because paging would
        // only land on the same image.
        bool canSwipe = m_Screenshots.Count > 1;

        m_BtnSwipe.ToggleInteractable(canSwipe);
        m_BtnRight.SetActive(canSwipe);
        m_BtnLeft.SetActive(canSwipe);
      });
    }

    void OnDestroy()
    {
      // Textures are destroyed before their sprites, because the texture is reached through each
      // sprite.
      m_Screenshots.ForEach(s => Destroy(s.Sprite.texture));
      m_Screenshots.ForEach(s => Destroy(s.Sprite));

      // This frees memory left behind once the runtime-created screenshot assets are destroyed.
      Resources.UnloadUnusedAssets();
    }

    /////////////////
    // METHODS 
    /////////////////

    /// <summary>
    /// Toggles the images.
    /// </summary>
    private void ToggleImages(bool state)
    {
      // Images and the empty message are never shown together: showing the images always hides the
      // message.
      m_ImgSpinner.SetActive(!state);
      m_RectImages.SetActive(state);
      m_TxtEmpty.SetActive(false);
    }

    /// <summary>
    /// Toggles the empty text message
    /// </summary>
    private void ToggleEmpty(bool state)
    {
      m_ImgSpinner.SetActive(!state);
      m_RectImages.SetActive(!state);
      m_TxtEmpty.SetActive(state);
    }

    /// <summary>
    /// Update the image using the current index.
    /// </summary>
    private void UpdateImage(Image image)
    {
      image.sprite = m_Screenshots[m_CurrentIndex].Sprite;
    }

    /// <summary>
    /// Updates the main image.
    /// </summary>
    private void UpdateMainImage()
    {
      UpdateImage(m_ImgMain);
    }

    /// <summary>
    /// Updates the next image.
    /// </summary>
    private void UpdateNextImage()
    {
      UpdateImage(m_ImgNext);
    }

    /// <summary>
    /// Change the image. Can either set the image to null (if there's no images or direction is 0) 
    /// or rotate around the sprite list.
    /// </summary>
    private void ChangeImage(string animName, int direction)
    {
      ButtonManager.Instance.ToggleInput(false);

      // The index wraps around the list in the given direction, with 1 moving forward and -1
      // moving back.
      m_CurrentIndex = m_Screenshots.GetNextIndex(m_CurrentIndex, direction);

      // The new sprite goes into the incoming image first, so the transition animation shows it
      // sliding in.
      UpdateNextImage();

      m_Animation.Play(animName, () =>
      {
        ButtonManager.Instance.ToggleInput(true);

        // Only after the animation does the main image take the new sprite, ready for the next
        // transition.
        UpdateMainImage();
      });
    }

    /// <summary>
    /// Updates the share button.
    /// </summary>
    private void UpdateShareButton()
    {
      // Before the first reward, the primary button is shown; after it, the plain share button
      // replaces it.
      bool result = GameState.User.FirstTime.HadShareReward;

      m_BtnPrimary.SetActive(!result);
      m_BtnShare.SetActive(result);
    }

    /// <summary>
    /// Called when the swipe button is pressed.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBtnSwipe(Interaction eventData)
    {
      Direction direction = ScrollUtility.GetDirection(eventData.TotalDeltaPos, ScrollDirection.Horizontal);

      // A leftward drag moves to the next screenshot, in the same way as the right arrow.
      if (direction == Direction.Left)
      {
        OnBtnRight(eventData);
      }
      else if (direction == Direction.Right)
      {
        OnBtnLeft(eventData);
      }
    }

    /// <summary>
    /// Changes the image using the 'NextScreen' animation.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBtnRight(Interaction eventData)
    {
      ChangeImage("NextScreen", 1);
    }

    /// <summary>
    /// Changes the image using the 'PrevScreen' animation.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBtnLeft(Interaction eventData)
    {
      ChangeImage("PrevScreen", -1);
    }

    /// <summary>
    /// Called when the share button is pressed.
    /// </summary>
    public override void OnBtnPrimary(Interaction eventData)
    {
      if (m_Screenshots.Count > 0)
      {
        // Input stays blocked for one second while the native share sheet opens.
        ButtonManager.Instance.ToggleInput(false);

        Screenshot screenshot = m_Screenshots[m_CurrentIndex];

        Device.ShowShareSheet(screenshot.FilePath);

        this.WaitFor(1f, () => 
        {
          ButtonManager.Instance.ToggleInput(true);
        
          // The reward flag is read before FinishShareReward marks it, so the 10 currency is
          // granted only once.
          bool hadShareReward = GameState.User.FirstTime.HadShareReward;

          if (!hadShareReward)
          {
            GameState.User.Hard.Add(10);
            MMAFAnalytics.Instance.ShareButton(true, 10);
          }
          else
          {
            MMAFAnalytics.Instance.ShareButton(false, 0);
          }

          GameState.User.FirstTime.FinishShareReward();

          UpdateShareButton();
        });
      }
    }
  }
}
