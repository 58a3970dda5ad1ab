using UnityEngine;

/// <summary>
/// Serializable so these textures and the skin can be set in the inspector. Each field is read by
/// whoever draws the matching button, and a field left unset leaves that button without an image.
/// </summary>
[System.Serializable]
public class Images {
	/// <summary>
	/// The image to use with the Clear button.
	/// </summary>
	public Texture2D clearImage;

	/// <summary>
	/// The image to use with the Collapse button.
	/// </summary>
	public Texture2D collapseImage;

	/// <summary>
	/// The image to use with the Clear On New Scene button.
	/// </summary>
	public Texture2D clearOnNewSceneImage;

	/// <summary>
	/// The image to use with the Show Time button.
	/// </summary>
	public Texture2D showTimeImage;

	/// <summary>
	/// The image to use with the Show Scene button.
	/// </summary>
	public Texture2D showSceneImage;

	/// <summary>
	/// The image to use with the User button.
	/// </summary>
	public Texture2D userImage;

	/// <summary>
	/// The image to use with the Show Memory button.
	/// </summary>
	public Texture2D showMemoryImage;

	/// <summary>
	/// The image to use with the Software button.
	/// </summary>
	public Texture2D softwareImage;

	/// <summary>
	/// The image to use with the Date button.
	/// </summary>
	public Texture2D dateImage;

	/// <summary>
	/// the image to use with the Show fps button
	/// </summary>
	public Texture2D showFpsImage;

	/// <summary>
	/// The image to use with the Show Graph button.
	/// </summary>
	public Texture2D showGraphImage;

	/// <summary>
	/// The image to use with the Graph button.
	/// </summary>
	public Texture2D graphImage;

	/// <summary>
	/// The image to use with the Information button.
	/// </summary>
	public Texture2D infoImage;

	/// <summary>
	/// The image to use with the Search button.
	/// </summary>
	public Texture2D searchImage;

	/// <summary>
	/// The image to use with the Close button.
	/// </summary>
	public Texture2D closeImage;

	/// <summary>
	/// The image to use with the Build From button.
	/// </summary>
	public Texture2D buildFromImage;

	/// <summary>
	/// The image to use with the System Information button
	/// </summary>
	public Texture2D systemInfoImage;

	/// <summary>
	/// the image to use with the Graphics Information button
	/// </summary>
	public Texture2D graphicsInfoImage;

	/// <summary>
	/// The image to use with the back button
	/// </summary>
	public Texture2D backImage;

	/// <summary>
	/// The image to use with the camera button
	/// </summary>
	public Texture2D cameraImage;

	/// <summary>
	/// The image to use with the log button
	/// </summary>
	public Texture2D logImage;

	/// <summary>
	/// The image to use with the warning button
	/// </summary>
	public Texture2D warningImage;

	/// <summary>
	/// The image to use with the error button
	/// </summary>
	public Texture2D errorImage;

	/// <summary>
	/// The image to use with the bar
	/// </summary>
	public Texture2D barImage;

	/// <summary>
	/// The image to use for the active log buttons
	/// </summary>
	public Texture2D button_activeImage;

	/// <summary>
	/// The image to use for the even logs
	/// </summary>
	public Texture2D even_logImage;

	/// <summary>
	/// the image to use for the odd logs
	/// </summary>
	public Texture2D odd_logImage;

	/// <summary>
	/// The image to use to highlight the selected log
	/// </summary>
	public Texture2D selectedImage;

	/// <summary>
	/// the skin for the reporter log list
	/// </summary>
	public GUISkin reporterScrollerSkin;
}
