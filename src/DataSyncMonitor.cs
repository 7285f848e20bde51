/*
 * Sign-in and the cloud save of the game record. The signed-in user is kept in prefs, so the game
 * stays signed in across launches. Signing in raises Reg.OnFBConnected and the "vip_login" event;
 * an upload of GameRecord.GetRecordString answers on Reg.OnUploadRecordComplete, a load hands the
 * stored record string to Reg.OnLoadRecordComplete ("" when there is none).
 */
using SignIn;
using UnityEngine;

public class DataSyncMonitor
{
    private static DataSyncMonitor instance;

    public static DataSyncMonitor Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DataSyncMonitor();
            }
            return instance;
        }
    }

    public User User
    {
        get { return UserUtils.parseUser(PlayerPrefs.GetString("sign_in_user", "")); }
    }

    public bool IsFBConnected()
    {
        return User != null;
    }

    public void Login()
    {
        Debug.Log("+++ DataSyncMonitor.Login");
        SignInService.LogIn(userJson =>
        {
            PlayerPrefs.SetString("sign_in_user", userJson);
            PlayerPrefs.Save();
            Reg.OnFBConnected.Invoke();
            Reg.EventDispatcher.DispatchEvent("vip_login");
        });
    }

    public void UploadRecordData()
    {
        Debug.Log("+++ DataSyncMonitor.UploadRecordData");
        SignInService.Upload(User.userId, GameRecord.GetRecordString(), success => Reg.OnUploadRecordComplete.Invoke(success));
    }

    public void LoadRecordData()
    {
        Debug.Log("+++ DataSyncMonitor.LoadRecordData");
        SignInService.Download(User.userId, record => Reg.OnLoadRecordComplete.Invoke(record ?? ""));
    }
}
