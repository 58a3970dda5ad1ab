// Stand-in for the Reporter in-game log viewer: keeps its object across scene loads, collects the engine's log messages and lists them in its GUI pass while shown; nothing is drawn here.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public class Log
	{
		public string condition;
		public string stackTrace;
		public LogType type;
	}

	public List<Log> logs = new List<Log>();
	public bool show;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable()
	{
		Application.logMessageReceived += Collect;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= Collect;
	}

	void Collect(string condition, string stackTrace, LogType type)
	{
		logs.Add(new Log { condition = condition, stackTrace = stackTrace, type = type });
	}

	/// <summary>Called from ReporterGUI.OnGUI.</summary>
	public void OnGUIDraw()
	{
		if (!show) return;
		GUI.TextArea(new Rect(0f, 0f, Screen.width, Screen.height), string.Join("\n", logs.ConvertAll(l => l.type + ": " + l.condition)));
	}
}
