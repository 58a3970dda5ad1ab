// The scene "Login": the app's first scene, whose LoginController starts the master-app check, with the master-app
// link button (behind the parental gate), the email form, and the log viewer (Reporter) as its package places it.
using UnityEngine;

public static class LoginScene
{
	/// <summary>The layer of the scene's own NGUI root.</summary>
	const int Layer = 8;

	public static void Build()
	{
		Make.MainCamera();
		Make.Go("LoginController", null, 0f, 0f, typeof(LoginController));
		Make.Go("QualitySettings", null, 0f, 0f, typeof(QualitySettingsController));
		Make.Go("Reporter", null, 0f, 0f, typeof(Reporter), typeof(ReporterGUI));
		GameObject root = Make.UIRoot("UI Root", Layer, 1 << Layer, 5f);

		UIButton linkButton = Make.Button("MasterAppLinkButton", root.transform, null, null, -430f, 310f, 120, 80);
		MasterAppLinkButton link = Make.Add<MasterAppLinkButton>(linkButton.gameObject);
		linkButton.onClick.Add(new EventDelegate(link, "ButtonCallback"));
		link.parentalPopupPrefab = UIRootPrefab.ParentalGate();

		GameObject form = Make.Go("LoginPanel", root.transform, 0f, -300f, typeof(UIPanel));
		LoginPanel panel = Make.Add<LoginPanel>(form);
		panel.ta = Make.Fade(form, 0f, 1f);
		panel.emailInput = Make.Input("EmailInput", form.transform, "LOGIN_EMAIL", -230f, 0f);
		panel.passwordInput = Make.Input("PasswordInput", form.transform, "LOGIN_PASSWORD", 110f, 0f, 240);
		foreach (UIInput input in new[] { panel.emailInput, panel.passwordInput })
		{
			Make.Add<LocalizedLabel>(input.label.gameObject);
			input.onChange.Add(new EventDelegate(panel, "CheckLoginValidation"));
		}
		panel.loginButton = Make.Button("LoginButton", form.transform, panel, "Login", 360f, 0f, 160);
		panel.loginButton.isEnabled = false;
	}
}
