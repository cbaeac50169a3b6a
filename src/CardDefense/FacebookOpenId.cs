/*
 * Facebook login that plugs into the shared AOpenId flow. Work initializes the SDK if needed and
 * waits for it. If a user is already logged in, it finishes at once; otherwise it asks for login
 * with read permissions and lets the login callback set RealIsDone or Error later, which ends the
 * base class's wait. UserId comes from the current access token and is null without one. After a
 * login the /me profile is fetched and only printed, and an error from that request logs the user
 * out.
 */
using UnityEngine;
using System.Collections;
using System;
using Renmeto.UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;

namespace CardDefense
{
    public class FacebookOpenId : AOpenId
    {
        protected override IEnumerator Work()
        {
            this.FBInit();

            // Polls once per frame; nothing in this class sets Error during init, so in practice
            // this waits for the SDK's init callback.
            while (!FB.IsInitialized && this.Error == null)
                yield return null;

            // Reached with the SDK still uninitialized only when Error was set, and then Work
            // simply returns.
            if (FB.IsInitialized)
            {
                if (!FB.IsLoggedIn)
                {
                    FacebookOpenId self = this;
                    this.FBLogin(delegate(bool success)
                    {
                        if (success)
                        {
                            Debug.Log(String.Format("{0} - is done -> userId:'{1}', appId:'{2}'", self, this.UserId, this.AppId));
                            // Set from the login callback after Work has returned; FrontWork's
                            // polling loop picks it up on a later frame.
                            this.RealIsDone = true;
                        }
                    });
                }
                else
                {
                    Debug.Log(String.Format("{0} - is done -> userId:'{1}', appId:'{2}'", this, this.UserId, this.AppId));
                    this.RealIsDone = true;
                }
            }
        }

        public override string UserId
        {
            get { return AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.UserId; }
        }

        public override string AppId
        {
            get { return FB.AppId; }
        }

        public override OpenIdType Type
        {
            get { return OpenIdType.FaceBook; }
        }


        void FBInit()
        {
            // Init is skipped when the SDK is already up, so repeated Play calls reuse it.
            if (!FB.IsInitialized)
            {
                FB.Init(() =>
                {
                    Debug.Log(String.Format("{0}::FBInit - logged : {1}", this, FB.IsLoggedIn));

                    if (FB.IsLoggedIn)
                        FBParseUserInfo();

                }, isGameShown =>
                {
                    // This second callback pauses game time while Facebook UI hides the game, and
                    // sets the scale to 1 when it shows again, whatever the scale was before.
                    if (!isGameShown)
                        Time.timeScale = 0;
                    else
                        Time.timeScale = 1;

                });
            }
        }
        void FBParseUserInfo()
        {
            Debug.Log(String.Format("{0}::FBParseLogin - logged :{1}", this.ToString(), FB.IsLoggedIn));
            if (FB.IsLoggedIn)
            {
                FB.API("/me", HttpMethod.GET, result =>
                {
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        // After this logout FB.IsLoggedIn is false, so the next Play asks for
                        // login again.
                        FB.LogOut();
                        return;
                    }

                    var dict = Json.Deserialize(result.RawResult) as System.Collections.Generic.Dictionary<string, object>;
                    UnityUtil.PrintInfo(dict);
                });
            }
        }
        void FBLogin(Action<bool> success)
        {
            Debug.Log(String.Format("{0}::FBLogin - logged :{1}", this, FB.IsLoggedIn));

            try
            {
                FB.LogInWithReadPermissions(new []{ "public_profile", "user_birthday", "email", "user_friends" }, r =>
                {
                    Debug.Log(String.Format("{0}::FBLogin - login result. logged :{1}, AppId:{2}, UserId:{3}", 
                        this, FB.IsLoggedIn, FB.AppId, AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.UserId));

                    // A null result counts as failure but leaves Error unset.
                    if (r == null)
                    {
                        if (success != null) success(false);
                        return;
                    }

                    // Success needs both no error text and a logged-in SDK; the profile fetch
                    // starts before the callback reports success.
                    if (string.IsNullOrEmpty(r.Error) && FB.IsLoggedIn)
                    {
                        this.FBParseUserInfo();
                        if (success != null) success(true);
                        return;
                    }
                    else
                    {
                        if (r.Error != null)
                        {
                            this.Error = r.Error;
                            Debug.LogError(String.Format("{0}::FBLogin - unexpect => text:{1}, error:{2}", this, r.RawResult, r.Error));
                        }
                        else
                        {
                            // With no error string the result is treated as the user cancelling,
                            // and Error still gets a value so IsError turns true.
                            this.Error = "cancel";
                            Debug.LogWarning(String.Format("{0}::FBLogin - text:{1}", this, r.RawResult));
                        }
                        if (success != null) success(false);
                        return;
                    }
                });
            }
            catch (Exception e)
            {
                // Only exceptions thrown synchronously by the login call land here; they are
                // reported as failure without setting Error.
                Debug.LogException(e);
                if (success != null) success(false);
            }
        }
    }
}
