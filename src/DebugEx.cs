using Debug = UnityEngine.Debug;

/// <summary>
/// Set of extension methods that help make logging easier. 
/// All these methods run only on editor.
/// </summary>
public static class DebugEx
{
	public static void EditorLog(object message) 
	{
#if UNITY_EDITOR
		Debug.Log(message);
#endif
	}
	
	public static void EditorLog(object message, UnityEngine.Object context) 
	{
#if UNITY_EDITOR
		Debug.Log(message, context);
#endif
	}

	public static void EditorLogFormat(string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogFormat(format, args);
#endif
	}
	
	public static void EditorLogFormat(UnityEngine.Object context, string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogFormat(context, format, args);
#endif
	}

	public static void EditorLogWarning(object message)
	{
#if UNITY_EDITOR
		Debug.LogWarning(message);
#endif
	}
	
	public static void EditorLogWarning(object message, UnityEngine.Object context) 
	{
#if UNITY_EDITOR
		Debug.LogWarning(message, context);
#endif
	}
	
	public static void EditorLogWarningFormat(string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogWarningFormat(format, args);
#endif
	}
	
	public static void EditorLogWarningFormat(UnityEngine.Object context, string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogWarningFormat(context, format, args);
#endif
	}

	public static void EditorLogError(object message) 
	{
#if UNITY_EDITOR
		Debug.LogError(message);
#endif
	}
	
	public static void EditorLogError(object message, UnityEngine.Object context) 
	{
#if UNITY_EDITOR
		Debug.LogError(message, context);
#endif
	}
	
	public static void EditorLogErrorFormat(string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogErrorFormat(format, args);
#endif
	}
	
	public static void EditorLogErrorFormat(UnityEngine.Object context, string format, params object[] args) 
	{
#if UNITY_EDITOR
		Debug.LogErrorFormat(context, format, args);
#endif
	}
}
