// Stand-in for Unity's enums, constants and inspector/editor attributes that src/ uses (values as Unity numbers them); the attributes only carry their arguments.
using System;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// The full list: Application.systemLanguage comes from the host's language setting, and its name is sent on as the locale.
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum FilterMode { Bilinear = 1 }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum TouchScreenKeyboardType { Default }


	/// <summary>Values for Screen.sleepTimeout.</summary>
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	/// <summary>Marks a private field that Instantiate copies.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
