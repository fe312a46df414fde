using UnityEngine;

/// <summary>
/// This will draws the FilePath with FilePathDrawer in inspector.
/// </summary>
public class PathAttribute : PropertyAttribute
{	
	public enum PresetPath
	{
		Assets,
		Resources
	}
	
	/// <summary>
	/// Set only by the (bool, bool) constructor, and false for all the others.
	/// </summary>
	public readonly bool isResourcesFolder; 
	public readonly string rootPath;
	//Whether do NOT remove the file extension.
	public readonly bool includeExtension;
	
	/// <summary>
	/// The default root is "Assets/", with the extension removed.
	/// </summary>
	public PathAttribute() : this(PresetPath.Assets)
	{
	}
	
	/// <summary>
	/// A string argument is taken as the root path exactly as given.
	/// </summary>
	public PathAttribute(string rootPath) : this (rootPath, false)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PathAttribute"/> class with assets folder as root path and includeExtension.
	/// </summary>
	/// <param name="includeExtension">If set to <c>true</c> is include file extention, default is false.</param>
	public PathAttribute(bool includeExtension) : this(PresetPath.Assets, includeExtension)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PathAttribute"/> class.
	/// </summary>
	/// <param name="rootPath">Root path type.</param>
	public PathAttribute(PresetPath rootPath) : this (rootPath, false)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PathAttribute"/> class with specific settings.
	/// </summary>
	/// <param name="rootPath">Root path type.</param>
	/// <param name="includeExtension">If set to <c>true</c> is include file extention.</param>
	public PathAttribute(PresetPath rootPath, bool includeExtension)
	{
		this.rootPath = GetPresetPath(rootPath);
		
		this.includeExtension = includeExtension;
	}
	
	public PathAttribute(string rootPath, bool includeExtension)
    {
    	this.rootPath = rootPath;
    	
		this.includeExtension = includeExtension;
    }
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PathAttribute"/> class with resouces folder.
	/// </summary>
	/// <param name="isResourcesFolder">If set to <c>true</c> is resouces folder.</param>
	/// <param name="includeExtension">If set to <c>true</c> is include file extention when return getter.</param>
	public PathAttribute(bool isResourcesFolder, bool includeExtension)
	{
		// This constructor leaves rootPath null.
		this.isResourcesFolder = isResourcesFolder;
		
		this.includeExtension = includeExtension;
	}
	
	private string GetPresetPath(PresetPath presetPath)
	{
		switch (presetPath) 
		{
		case PresetPath.Assets:
			// Preset roots end with a slash, so file names can be appended directly.
			return "Assets/";
			
		case PresetPath.Resources:
			return "Assets/Resources/";
			
		// Any other value falls back to the Assets root.
		default:
			return "Assets/";
		}
	}
}
