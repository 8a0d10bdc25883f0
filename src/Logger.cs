using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace WbTools
{
public static class Logger
{
	public class X
	{
		public static bool Analytics = false;
		public static bool Performance;
	}

	public class X_Conf
	{
		public static bool log_Analytics = true;
		public static bool log_Performance;
	}

	[Serializable]
	public class Settings
	{
		public Level logLevel = Level.Warning;
		public Category categoryLogLevel = Category.Standard;
	}

	public enum Category
	{
		Editor		= 0,
		Standard 	= 1,
		Progress 	= 2,
		Emphasized  = 3,
		Major       = 4	                
	}
	
	public enum Color
	{
		white,
		black,
		red,
		green,
		blue,
		yellow,
		orange,
		lime,
		maroon,
		purple,
	}
	
	public enum Level
	{
		Info = 0,
		Warning,
		Error,
		Exception,
		None,
	}
	
	private enum LogMethod
	{
		Default = 0,
		Warning,
		Error,
	}
	
	/// <summary>
	/// Messages pass when their level is at least LogLevel; None suppresses everything, as it ranks
	/// above Exception.
	/// </summary>
	public static Level LogLevel;
	/// <summary>
	/// Category filter: a message shows only when its category is at or above this value, so Editor
	/// shows all and Major only the most important.
	/// </summary>
	public static Category CategoryLevel = Category.Standard;

	/// <summary>
	/// Replaces both thresholds from a serialised settings object.
	/// </summary>
	public static void Inject( Settings logSettings )
	{
		LogLevel = logSettings.logLevel;
		CategoryLevel = logSettings.categoryLogLevel;
	}
	
	#region Public functions: Exposed to all library users
	/// <summary>
	/// Prints to the Unity log with an Info
	/// </summary>
	/// <param name='message'>
	/// The message to be printed as a string.
	/// </param>
	public static void Progress( string message )
	{
		// Needs the Info level and a category threshold no higher than Progress.
		if (LogLevel <= Level.Info && CategoryLevel <= Category.Progress)
		{
			Log(message);
		}
	}

	/// <summary>
	/// Prints to the Unity log with an Info
	/// </summary>
	/// <param name='message'>
	/// The message to be printed as a string.
	/// </param>
	public static void Info(string message)
	{
		if (LogLevel <= Level.Info && CategoryLevel <= Category.Standard)
		{
			Log(message);
		}
	}

	public static void Info(string message, Category category)
	{
		if (LogLevel <= Level.Info && CategoryLevel <= category)
		{
			Log(message);
		}
	}

	/// <summary>
	/// The color argument is not applied and no category filter is checked.
	/// </summary>
	public static void Info(string message, Color color)
	{
		if (LogLevel <= Level.Info)
		{
			Log(message);
		}
	}
	
	/// <summary>
	/// Prints to the Unity log as warning.
	/// </summary>
	/// <param name='message'>
	/// The message to be printed as a string.
	/// </param>
	public static void Warn(string message)
	{
		if (LogLevel <= Level.Warning)
		{
			Log(message, LogMethod.Warning);
		}
	}
	
	/// <summary>
	/// Prints to the Unity log as error.
	/// </summary>
	/// <param name='message'>
	/// The message to be printed as a string.
	/// </param>
	public static void Error(string message)
	{
		if (LogLevel <= Level.Error)
		{
			Log(message, LogMethod.Error);
		}
	}
	
	/// <summary>
	/// Overload to print a System.Exception
	/// </summary>
	/// <param name='exception'>
	/// The exception to be printed.
	/// </param>
	public static void Exception(System.Exception exception)
	{
		if (LogLevel <= Level.Exception)
		{
			Debug.LogException(exception);
		}
	}
	
	public static string CurrentClass(int depth)
	{
	    // Frame 0 is this method, so depth 1 names the caller's class; a depth past the stack top
	    // makes GetFrame return null and the line below throw.
	    StackTrace trace = new StackTrace();
	    if (depth < 0)
	    {
	        return "{NoClass}";
	    }
	    
	    return "{" + trace.GetFrame(depth).GetMethod().DeclaringType.Name + "}";
	}
	#endregion
	
	#region Private functions: Not exposed to library users
	/// <summary>
	/// Routes to the matching Unity log call; unknown values fall back to plain Log.
	/// </summary>
	private static void Log(string message, LogMethod method = LogMethod.Default)
	{
		switch(method)
		{
		case LogMethod.Default:
		default:
			Debug.Log( message );
			break;
		case LogMethod.Warning:
			Debug.LogWarning( message );
			break;
		case LogMethod.Error:
			Debug.LogError( message );
			break;
		}
	}

	private static string GetIntro( Category category )
	{
		switch( category )
		{
		case Category.Progress:
			return GetIntro(Color.lime);
		case Category.Emphasized:
			return GetIntro(Color.yellow);
		case Category.Major:
			return GetIntro(Color.red);
		default:
			return string.Empty;
		}
	}
	
	private static string GetOutro( Category category )
	{
		if (category == Category.Standard)
		{
			return string.Empty;
		}
		return GetOutro();
	}
	
	private static string GetIntro( Color color )
	{
		// Builds Unity rich-text tags, using the enum name as the colour name.
		return "<color=" + color.ToString() + ">";
	}
	
	private static string GetOutro()
	{
		return "</color>";
	}
	#endregion
}
}
