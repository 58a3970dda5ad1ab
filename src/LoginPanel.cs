/*
 * Fades the login form and logo together and enables the login button only for a valid-looking
 * email plus a non-empty password. Login hands both values to LoginManager's CheckLogin coroutine.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class LoginPanel : MonoBehaviour {

	public UIInput emailInput;
	public UIInput passwordInput;
	public UIButton loginButton;
	
	public TweenAlpha ta;
    public TweenAlpha mkLogoTA;

	void Awake()
	{
    }
	
	public void ShowLoginPanel(bool show)
	{
		if (show)
		{
			ta.PlayForward();
            mkLogoTA.PlayForward();
		}
		else
		{
			ta.PlayReverse();
            mkLogoTA.PlayReverse();
		}
	}
	
	public void CheckLoginValidation()
	{
		// The address pattern is matched case-insensitively. An empty email fails it, so the
		// password is never checked and the button stays disabled.
		bool enableLogin = (Regex.IsMatch( emailInput.value, @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase) ) ? true : false;
		
		if (enableLogin)
		{
			enableLogin = (passwordInput.value.Length > 0) ? true : false;
		}
		
		loginButton.isEnabled = enableLogin;
	}

	/// <summary>
	/// The login button's handler: signs in with the typed email and password.
	/// </summary>
	public void Login()
	{
		LoginManager.instance.StartCoroutine(LoginManager.instance.CheckLogin(emailInput.value, passwordInput.value));
	}
}
