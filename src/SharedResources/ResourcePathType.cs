namespace SharedResources
{
	/// <summary>
	/// Where the resource folder lives. The saved setting defaults to "0", which is not
	/// ExternalStorage, so the app-specific path is used.
	/// </summary>
	public enum ResourcePathType
	{
		ExternalStorage = 1
	}
}
