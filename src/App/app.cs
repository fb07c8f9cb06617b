using System;
using System.Reflection;

namespace App
{
	/// <summary>
	/// The program's own folder, with a trailing separator.
	/// </summary>
	public class app
	{
		public static string Path
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}

	public class AppInfo
	{
		public static string AssemblyVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}
	}
}
