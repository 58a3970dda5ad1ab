using UnityEngine;

/// <summary>
/// Shares the child's achievement to the family diary: the text shown on this object, for the chosen
/// avatar. A guest without a signed-in family has no diary, so nothing is sent.
/// </summary>
public class UploadContent : MonoBehaviour
{
	public void ShareToFamilyDiary()
	{
		if(string.IsNullOrEmpty(APIManager.savedLoginToken))
		{
			return;
		}
		
		APIManager.DiaryShare(Registry.avatarID, GetComponentInChildren<TextMesh>().text, delegate(bool shared)
		{
			Debug.Log("Shared to the family diary: " + shared);
		});
	}
}
