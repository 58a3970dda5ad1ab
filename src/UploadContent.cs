using UnityEngine;

/// <summary>
/// Shares the child's achievement to the family diary. Declared only for now: nothing is sent.
/// </summary>
public class UploadContent : MonoBehaviour
{
	public void ShareToFamilyDiary()
	{
	}
}
