// Stand-in for the PlayStation Mobile SDK: system events and parameters.
using System.Globalization;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		public static void CheckEvents() { }
	}

	public static class SystemParameters
	{
		/// <summary>The current UI culture's name, e.g. fr-FR under LANG=fr_FR.UTF-8.</summary>
		public static string Language { get { return CultureInfo.CurrentUICulture.Name; } }
	}
}
