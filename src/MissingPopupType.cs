/// <summary>
/// Why InstallLoginPopup is shown: the master app is missing, or nobody is signed in to it.
/// </summary>
public enum MissingPopupType
{
	MasterAppNotInstalled,
	NotLogged
}
