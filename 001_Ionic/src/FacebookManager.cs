#define USING_FACEBOOK 

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#if USING_FACEBOOK
using Facebook.Unity;
#endif

public class FacebookManager : MonoBehaviour
{
    public UnityEvent LoggedIn;

    public FacebookImageDataStore imageDataStore;

    private void Start()
    {
        imageDataStore = new FacebookImageDataStore();
    }

    private void Awake()
    {
#if USING_FACEBOOK
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
                OnInitComplete();
            });
        }
#endif
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
#if USING_FACEBOOK
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    OnInitComplete();
                });
            }
#endif
        }
    }

    private void OnInitComplete()
    {
#if USING_FACEBOOK
        if (!FB.IsInitialized)
        {
            Invoke("Init", 5f);
        }
        else
        {
            if (FB.IsLoggedIn)
            {
                LoggedIn.Invoke();
            }
        }
#endif
    }

    public void Login()
    {
#if USING_FACEBOOK
        if (FB.IsInitialized)
        {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };

            FB.LogInWithReadPermissions(perms, LoginComplete);
        }
#endif
    }

    private void LoginComplete(IResult result)
    {
        if (result.Error != null)
        {
            return;
        }

#if USING_FACEBOOK
        if (FB.IsLoggedIn)
        {
            LoggedIn.Invoke();
        }
#endif
    }

    public void GetMyPicture()
    {
#if USING_FACEBOOK
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.API("me/picture", HttpMethod.GET, result =>
            {
                if (result.Error != null)
                {
                    return;
                }

                imageDataStore.AddImage(AccessToken.CurrentAccessToken.UserId, result.Texture);
            });
        }
#endif
    }

    public void GetPicture(string id, Image imageHolder)
    {
        Sprite sprite = imageDataStore.GetImage(id);

        if (sprite != null)
        {
            imageHolder.sprite = sprite;
            return;
        }

#if USING_FACEBOOK
        FB.API(id + "?fields=first_name,picture", HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                string link = ((result.ResultDictionary["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"] as string;

                if (imageDataStore.GetImage(id) == null)
                {
                    StartCoroutine(GetPicture(id, link, imageHolder));
                }
            }
        });
#endif
    }

    public void GetNamesAndPictures(List<string> players)
    {
        players.ForEach(id => {
            if (imageDataStore.GetImage(id) == null)
            {
#if USING_FACEBOOK
                FB.API(id + "?fields=first_name,picture", HttpMethod.GET, result =>
                {
                    if (result.Error == null)
                    {
                        string name = result.ResultDictionary["first_name"] as string; 
                        string link = ((result.ResultDictionary["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"] as string;

                        if (imageDataStore.GetImage(id) == null)
                        {
                            StartCoroutine(GetPicture(id, link));
                        }
                    }
                });
#endif
            }
        });
    }

    public IEnumerator GetPicture(string id, string pictureLink)
    {
        WWW www = new WWW(pictureLink);
        yield return www;

        Texture2D tex = new Texture2D(50, 50);

        www.LoadImageIntoTexture(tex);
        www.Dispose();

        imageDataStore.AddImage(id, tex);
    }

    public IEnumerator GetPicture(string id, string pictureLink, Image imageHolder)
    {
        WWW www = new WWW(pictureLink);
        yield return www;

        Texture2D tex = new Texture2D(50, 50);

        www.LoadImageIntoTexture(tex);
        www.Dispose();

        imageDataStore.AddImage(id, tex);

        imageHolder.sprite = imageDataStore.GetImage(id);
    }
}
