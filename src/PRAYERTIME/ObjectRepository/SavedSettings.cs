/*
 * Saved settings; the constructor creates Default, so a new instance starts with that group.
 */
namespace SharedResources.ObjectRepository
{
	public class SavedSettings
	{
		public class DefaultSettings
		{
			public int ResourcePathType;
		}

		public SavedSettings()
		{
			this.Default = new DefaultSettings();
		}

		public DefaultSettings Default;
	}
}
