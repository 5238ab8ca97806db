using System;
using System.Text;

namespace LanbeTia.Unity.Json
{
	public static class Base64Extensions
	{
		/// <summary>
		/// Reads base64 text back into the UTF-8 string it holds.
		/// </summary>
		public static string DecodeStringFromBase64(this string base64)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		}
	}
}
