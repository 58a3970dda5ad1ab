/*
 * Exposes avatar image and name slots and calls UpdateAvatar once at Start.
 */
using UnityEngine;

public class AvatarManager : MonoBehaviour {
	//facade
	public Renderer 	avatarImage;
	public TextMesh 	avatarName;
	//unity entry point
	void Start(){
		UpdateAvatar();
	}
	public void UpdateAvatar (){
	}
}
