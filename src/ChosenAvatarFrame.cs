/*
 * Gives the avatar frame a guest look and, after each scene load, lowers the draw depth of cloned
 * frames so they sit below the originals' range.
 */
#pragma warning disable 0219
using UnityEngine;

public class ChosenAvatarFrame : MonoBehaviour 
{
	public UIPanel framePanel;
	public UILabel frameLabel;
	public TweenAlpha tweenAlpha;
	
	public void SetAsGuest(bool switchToGuest = true)
	{		
		frameLabel.parent.transform.localScale = Vector3.zero;
		GetComponentInChildren<UserAvatar>().imageUIT.mainTexture = Resources.Load<Sprite>("ui/guest-icon 1").texture;
		
		// Passing false changes only the visuals and leaves the profile mode as it is.
		if(switchToGuest)
		{
			LoginManager.instance.LoadProfile(ProfileMode.Guest);
		}
	}
	
	void OnLevelWasLoaded(int i)
	{
		// Only clones whose frame panel is above depth 100 are shifted, and each child panel drops
		// by 50, so 120 becomes 70.
		if(gameObject.name.ToLower().Contains("clone") && framePanel.depth > 100)
		{
			UIPanel[] panels = GetComponentsInChildren<UIPanel>();
			foreach(UIPanel panel in panels)
			{
				panel.depth = panel.depth - 50;
			}
		}
	}
}
