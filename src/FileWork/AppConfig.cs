/*
 * Flat string settings, one child element per key, under a Config root.
 */
namespace FileWork
{
	/// <summary>
	/// The program's settings (config.xml).
	/// </summary>
	public class AppConfig : XmlFile
	{
		public AppConfig() : base("Config")
		{
		}

		public string GetSetting(string key)
		{
			// A missing key reads as empty.
			return Get(key) ?? "";
		}

		public void SetSetting(string key, string value)
		{
			Set(value, key);
		}
	}
}
