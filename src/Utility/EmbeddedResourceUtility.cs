using System.IO;
using System.Reflection;

namespace Syteto.SqlScriptor.Utility
{
	static class EmbeddedResourceUtility
	{
		/// <summary>
		/// The text of an embedded resource of this assembly, or null when it is not there.
		/// </summary>
		public static string GetEmbeddedResourceText(string resourceID)
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceID))
			{
				if (stream == null)
					return null;
				using (StreamReader reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
