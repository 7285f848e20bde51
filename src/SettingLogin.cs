/*
 * Settings-screen panel that shows whether the player's platform account is signed in and whether
 * it has VIP status. RefreshUI reduces the account to one of three states and SetupButtons toggles
 * the inspector-assigned widgets for it. Login and subscription success events, registered in
 * Start and removed in OnDestroy, trigger a refresh. The profile photo is downloaded from the
 * user's URL and set as a sprite, and UserUtils turns a JSON string into a User record.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SettingLogin : MonoBehaviour
{
    [SerializeField]
    private Sprite[] backgroundSprites;
    [SerializeField]
    private Sprite[] vipTagSprites;

    [SerializeField]
    private Image background;

    [SerializeField]
    private Image lines;

    [SerializeField]
    private GameObject crown;

    [SerializeField]
    private Image photo;

    [SerializeField]
    private Text userName;

    [SerializeField]
    private Button loginButton;

    [SerializeField]
    private Button trailVIPButton;

    [SerializeField]
    private Image VIPTag;

    private User user;

    private bool isUserInfoUpdated = true;

    /// <summary>
    /// Start runs as a coroutine: the UI is set and listeners registered at once, and the photo
    /// download begins one second later.
    /// </summary>
    IEnumerator Start()
    {
        RefreshUI();
        RegisterEvents();
        yield return new WaitForSeconds(1);
        yield return LoadPhoto();
    }

    void OnDestroy()
    {
        // Removes the listeners added in Start so the dispatcher no longer holds handlers of a
        // destroyed panel.
        UnregisterEvents();
    }

    public void RegisterEvents()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>("vip_login", OnLoginSuccess);
        Reg.EventDispatcher.AddEventListener<AppEvent>("vip_subscribe_success", OnSubscribeSuccess);
    }
    

    public void UnregisterEvents()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("vip_login", OnLoginSuccess);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("vip_subscribe_success", OnSubscribeSuccess);
    }
    
    public void RefreshUI()
    {
        if (!PlatformUtils.IsShowVIPFeatures())
        {
            // When VIP features are hidden the widgets keep their inspector state and user is
            // never assigned, so LoadPhoto also exits early.
            return;
        }

        user = PlatformUtils.GetUser();
        bool vip = false;
        if (user != null)
        {
            vip = PlatformUtils.CheckVIP();
        }

        // State 1 means no user, 2 a user without VIP, 3 a VIP user; CheckVIP is consulted only
        // when a user exists.
        int state = 1;

        if (user != null)
        {
            state = 2;
            if (vip)
            {
                state = 3;
            }
        }
        SetupButtons(state);
    }

    private void SetupButtons(int state)
    {
        if (state == 1)
        {
            background.sprite = backgroundSprites[0];
            lines.gameObject.SetActive(false);
            crown.SetActive(false);
            photo.gameObject.SetActive(true);
            userName.gameObject.SetActive(false);
            loginButton.gameObject.SetActive(true);
            trailVIPButton.gameObject.SetActive(false);
            VIPTag.gameObject.SetActive(false);
        }
        else if (state == 2)
        {
            background.sprite = backgroundSprites[0];
            lines.gameObject.SetActive(false);
            crown.SetActive(false);
            photo.gameObject.SetActive(true);
            userName.gameObject.SetActive(true);
            userName.text = user.displayName;
            loginButton.gameObject.SetActive(false);
            trailVIPButton.gameObject.SetActive(true);
            VIPTag.gameObject.SetActive(true);
            VIPTag.sprite = vipTagSprites[0];
        }
        else if (state == 3)
        {
            // The VIP state uses index 1 of both sprite arrays, so each needs at least two
            // entries; any state other than 1 to 3 leaves the widgets unchanged.
            background.sprite = backgroundSprites[1];
            lines.gameObject.SetActive(true);
            crown.SetActive(true);
            photo.gameObject.SetActive(true);
            userName.gameObject.SetActive(true);
            userName.text = user.displayName;
            loginButton.gameObject.SetActive(false);
            trailVIPButton.gameObject.SetActive(false);
            VIPTag.gameObject.SetActive(true);
            VIPTag.sprite = vipTagSprites[1];
        }
    }

    IEnumerator LoadPhoto()
    {
        if (user == null || string.IsNullOrEmpty(user.profilePhoto))
        {
            yield break;
        }
        // The using block disposes the request after the coroutine resumes; on a download error
        // the photo keeps its current sprite.
        using (WWW www = new WWW(user.profilePhoto))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                var texture = www.texture;
                // The sprite covers the whole texture, e.g. 0,0 to 128x128 for a 128-pixel image,
                // with its pivot at the centre.
                photo.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void NotifyUserInfoUpdated()
    {
        isUserInfoUpdated = true;
    }

    public void OnLoginClick()
    {
        PlatformUtils.Login();
    }

    public void OnTrailClick()
    {
        PlatformUtils.PaySubscription();
    }

    public void OnLoginSuccess(AppEvent appEvent)
    {
        RefreshUI();
        NotifyUserInfoUpdated();
        // Starts the download right away, without the one-second delay used in Start.
        StartCoroutine(LoadPhoto());
    }

    public void OnSubscribeSuccess(AppEvent appEvent)
    {
        RefreshUI();
    }
}

/// <summary>
/// Plain serializable fields so JsonUtility can fill them by name from JSON.
/// </summary>
[System.Serializable]
public class User
{

    public int authType;

    public string userId;

    public string username;

    public string displayName;

    public string firstName;

    public string middleName;

    public string lastName;
    
    public string email;

    public string birthday;

    public int gender;

    public string profileLink;

    public string profilePhoto;

    public string authCode;

    public bool isValid;
}

public class UserUtils
{
    public static User parseUser(string json)
    {
        // Null or empty input returns null instead of parsing; keys missing from the JSON leave
        // their fields at default values.
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        return JsonUtility.FromJson<User>(json);
    }

    public static User GetTestUser()
    {
        // An empty JSON object yields a User with every field at its default: null strings, zero
        // numbers and isValid false.
        return parseUser("{}");
    }
}
