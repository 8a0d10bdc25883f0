/*
 * Builds and normalizes path strings, converting backslashes to forward slashes except for Windows
 * UNC paths. MakePath joins elements without doubling a separator at each join, then normalizes
 * the result. Connect joins elements with a chosen separator and does no normalization.
 */
using System.IO;

public class PathUtil {

	private static string dirSep = string.Empty + Path.DirectorySeparatorChar;
	private static string altDirSep = string.Empty + Path.AltDirectorySeparatorChar;
	
    public static string CleanPath(string path)
    {
        // Always treats the host as MacOS, so every backslash becomes a forward slash.
        HostPlatform platform = HostPlatform.MacOS;

        return CleanPath(path, platform);
    }
	
	public static string CleanPath(string path, HostPlatform platform)
	{
		// Work-around for double-backslash UNC paths
		if (platform == HostPlatform.Windows && path.StartsWith(@"\\"))
		{
			return path.Replace("/", @"\");
		}
		return path.Replace(@"\", "/");
	}
	
	public static string Connect(bool useBackslash, params string[] elements)
	{
	    if (elements.Length == 0)
	    {
	        return string.Empty;
	    }
	    return string.Join(useBackslash ? @"\" : "/", elements);
	}
	
	public static string Connect(params string[] elements)
	{
	    return Connect(false, elements);
	}
	
	public static string MakePath(params string[] elements)
	{
	    if (elements.Length == 0)
	    {
	        return string.Empty;
	    }
	    string path = elements[0];
	    for (int i = 1; i < elements.Length; i++)
	    {
	        // Each join keeps one separator: "a" + "b" gives "a/b", "a" + "/b" gives "a/b", and
	        // "a/" + "/b" drops the trailing one to give "a/b".
	        if (!(path.EndsWith(dirSep) || path.EndsWith(altDirSep)))
	        {
	            if (elements[i].StartsWith(dirSep) || elements[i].StartsWith(altDirSep))
	            {
	                path += elements[i];
	            }
	            else
	            {
	                path += altDirSep + elements[i];
	            }
	        }
	        else if (elements[i].StartsWith(dirSep) || elements[i].StartsWith(altDirSep))
	        {
	            path = path.Substring(0, path.Length - 1) + elements[i];
	        }
	        else
	        {
	            path += elements[i];
	        }
	    }
	    return PathUtil.CleanPath(path);
	}

} // end class PathUtil
