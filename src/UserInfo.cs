/*
 * Keeps the logged user's record and builds the avatar image path from persistentDataPath, the
 * platform separator and the avatar id, then checks whether that file exists.
 */
using UnityEngine;
using System.IO;

public class UserInfo : MonoBehaviour
{

    LoggedUserInfo loggedUserInfo;

    public void Setup(LoggedUserInfo loggedUserInfo)
    {
        this.loggedUserInfo = loggedUserInfo;

        SetAvatarImage(this.loggedUserInfo.avatar);
    }

    private void SetAvatarImage(LoggedUserInfo.AvatarSettings avatarSettings)
    {
        // Avatar image  
        string avIndex = Application.persistentDataPath + Path.DirectorySeparatorChar + avatarSettings.id;
        if (File.Exists(avIndex))
        {
        }
    }
}
