namespace FileWork
{
	/// <summary>
	/// A project file (.mmt): one element a window ("Window0".."WindowN-1") holding its
	/// settings and its descriptions ("Description0"..).
	/// </summary>
	public class Project : XmlFile
	{
		public Project() : base("Project")
		{
		}

		public int WindowCount()
		{
			return doc.DocumentElement.ChildNodes.Count;
		}

		public void ClearWindows()
		{
			doc.DocumentElement.RemoveAll();
		}

		public string GetListSetting(string window, string key)
		{
			return Get(window, key);
		}

		public void SetListSetting(string window, string key, string value)
		{
			Set(value, window, key);
		}

		public string GetDescription(string window, int index)
		{
			return Get(window, "Description" + index) ?? "";
		}

		public void SetDescription(string window, int index, string text)
		{
			Set(text, window, "Description" + index);
		}
	}
}
