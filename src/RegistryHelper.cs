using System;
using Microsoft.Win32;

namespace RainbowLibraryCE.Misc
{
	public static class RegistryHelper
	{
		/// <summary>
		/// Returns the executable path registered to open the extension, or an empty string when no
		/// association or open command is found. The extension may be given with or without its
		/// leading dot.
		/// </summary>
		public static string GetDefaultApplication(string strExtension)
		{
			if (""==strExtension)
				return string.Empty;
			if (strExtension.Substring(0,1).CompareTo(".")!=0)
				strExtension = "." + strExtension;
			RegistryKey rk;
			string strAppKey;
			string strPath = string.Empty;
			rk = Registry.ClassesRoot.OpenSubKey(strExtension);
			if (rk!=null)
			{
				strAppKey = Convert.ToString(rk.GetValue(""));
				rk.Close();
				// An extension with no class has no open command to look up.
				rk = (""==strAppKey) ? null : Registry.ClassesRoot.OpenSubKey(strAppKey + "\\Shell\\Open\\Command");
				if (rk!=null)
				{
					strAppKey = Convert.ToString(rk.GetValue(""));
					rk.Close();
					if (""!=strAppKey)
					{
						strPath = strAppKey;
						// The quoted placeholder is removed before the bare one so that no empty
						// quotes are left behind.
						strPath = strPath.Replace("\"%1\"","");
						strPath = strPath.Replace("%1", "");
						strPath = strPath.Trim();
						// A quoted path is taken from between its quotes; arguments after it are dropped.
						if (strPath.Substring(0,1).CompareTo("\"")==0)
							strPath = strPath.Substring(1).Split('"')[0];
					}
				}
			}
			return strPath;
		}
	}
}
