using System.IO;
using System.Xml;

namespace FileWork
{
	/// <summary>
	/// One XML file: setting ProjectFilePath loads it where it exists and starts empty where it
	/// does not; Save writes it back. Values sit in elements named by their keys.
	/// </summary>
	public class XmlFile
	{
		private string rootName;
		private string filePath = "";
		protected XmlDocument doc;

		protected XmlFile(string rootName)
		{
			this.rootName = rootName;
			Clear();
		}

		public string ProjectFilePath
		{
			get { return filePath; }
			set
			{
				filePath = value;
				Clear();
				if(File.Exists(filePath))
					doc.Load(filePath);
			}
		}

		private void Clear()
		{
			doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement(rootName));
		}

		/// <summary>
		/// The text under the element path, or null where it is missing.
		/// </summary>
		protected string Get(params string[] names)
		{
			XmlElement element = doc.DocumentElement;
			foreach(string name in names)
			{
				if(element == null)
					return null;
				element = element[name];
			}
			return element == null ? null : element.InnerText;
		}

		protected void Set(string value, params string[] names)
		{
			XmlElement element = doc.DocumentElement;
			foreach(string name in names)
			{
				if(element[name] == null)
					element.AppendChild(doc.CreateElement(name));
				element = element[name];
			}
			element.InnerText = value;
		}

		public void Save()
		{
			doc.Save(filePath);
		}
	}
}
