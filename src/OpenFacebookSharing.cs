/*
 * Opens the Facebook feed-share dialog through the Facebook Unity SDK and reports the outcome to a
 * caller's callback as success, cancellation or error. Start can open it automatically with no
 * callback. IsPlaying blocks a second Show until the SDK's result arrives.
 */
using System;
using Facebook.Unity;
using UnityEngine;

public class OpenFacebookSharing : MonoBehaviour
{

    #region Public Enum

    public enum ResultState
    {
        Success,
        UserCancel,
        Error
    };

    #endregion

    #region Public Property

    public bool IsPlaying { get; private set; }
    public bool IsStartShow = true;

    public string Title = "AppName";
    public string ClickLink = "http://www.facebook.com";
    public string Description = "MoreDescription";
    public string Caption = "Caption";
    public string PictureURL = string.Empty;
    public string VideoURL = string.Empty;

    #endregion

    #region Private Property

    private Action<OpenFacebookSharing, ResultState> OnSendSharingFinishedCallback { get; set; }

    #endregion

    #region Unity APIs

    void Start()
    {
        if (IsStartShow)
        {
            Show(null);
        }
    }

    #endregion

    #region Public Functions

    public void Show(Action<OpenFacebookSharing, ResultState> callback)
    {
        if (IsPlaying)
        {
            // Only one share may be pending; a second call throws rather than replacing the stored
            // callback.
            throw new Exception("Facebook sharing UI is playing");
        }
        OnSendSharingFinishedCallback = callback;
        IsPlaying = true;
        // An empty PictureURL shares without a picture; ClickLink has to parse as an absolute URI,
        // since new Uri throws otherwise.
        Uri pictureUri = string.IsNullOrEmpty(PictureURL) ? null : new Uri(PictureURL);
        FB.FeedShare(string.Empty, new Uri(ClickLink), Title, Caption, Description, pictureUri, VideoURL, OnSendSharingFinished);
    }

    #endregion

    #region Private Functions



    private void OnSendSharingFinished(IShareResult fbResult)
    {
        Debug.Log(string.Format("OnSendSharingFinished text = {0}", fbResult.RawResult));
        ResultState state;
        // An error takes precedence over cancellation when both are reported.
        if (!string.IsNullOrEmpty(fbResult.Error))
        {
            state = ResultState.Error;
            Debug.LogError(string.Format("OnSendSharingFinished fbResult.Error = {0}",fbResult.Error));

        }
        else if (fbResult.Cancelled)
        {
            state = ResultState.UserCancel;
        }
        else
        {
            state = ResultState.Success;
        }

        // Cleared before the callback runs, so the callback can start another share.
        IsPlaying = false;
        if (OnSendSharingFinishedCallback != null)
        {
            OnSendSharingFinishedCallback.Invoke(this, state);
        }
    }

    #endregion

}
