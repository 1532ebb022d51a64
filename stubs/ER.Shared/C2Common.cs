// Stand-in for the maker's C2Common library (not available): log interfaces, file size formatting and the new Active Directory descriptors.
using System;
using System.Collections.Generic;

namespace C2Common
{
	/// <summary>
	/// Formats a size in bytes ("{0:fs}") as B, KB, MB or GB.
	/// </summary>
	public class CFileSizeFormatProvider : IFormatProvider, ICustomFormatter
	{
		private bool m_bBinaryUnits;

		public CFileSizeFormatProvider(bool bBinaryUnits)
		{
			m_bBinaryUnits = bBinaryUnits;
		}

		public object GetFormat(Type formatType)
		{
			return formatType == typeof(ICustomFormatter) ? this : null;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (format != "fs" || !(arg is IConvertible))
				return arg is IFormattable formattable ? formattable.ToString(format, null) : Convert.ToString(arg);

			double dSize = Convert.ToDouble(arg);
			double dUnit = m_bBinaryUnits ? 1024 : 1000;
			string[] units = { "B", "KB", "MB", "GB" };
			int iUnit = 0;
			while (dSize >= dUnit && iUnit < units.Length - 1)
			{
				dSize /= dUnit;
				iUnit++;
			}
			return string.Format("{0:0.##} {1}", dSize, units[iUnit]);
		}
	}
}

namespace C2Common.LogFile
{
	public interface IC2LogFile
	{
		void LogInfoMessage(string strMessage);
	}

	public interface IC2LogFile2 : IC2LogFile
	{
		void LogException(Exception exception);
		void LogException(Exception exception, string strMessage);
	}

	public enum EnumC2LogFileLevel
	{
		levelNormal,
		levelDetailed
	}
}

namespace C2Common.AD
{
	public class ADPropertyName
	{
		public ADPropertyName(string strLdapName, string strDisplayName)
		{
			LdapName = strLdapName;
			DisplayName = strDisplayName;
		}

		public string LdapName { get; private set; }
		public string DisplayName { get; private set; }
	}

	public enum EnumComparsionType
	{
		Equal,
		ContainsValue,
		ContainsPattern
	}

	public class ADPropertyCompareCriterion
	{
		public EnumComparsionType ComparsionType { get; set; }
		public ADPropertyName PropertyName { get; set; }
		public string PropertyValue { get; set; }
	}

	public class ADPropertyCompareCriteria : List<ADPropertyCompareCriterion>
	{
		public bool AndCondition { get; set; }
	}

	public class CDistinguishedName
	{
		public CDistinguishedName(string strValue)
		{
			Value = strValue;
		}

		public string Value { get; private set; }
	}
}

namespace C2Common.Extensions
{
	public enum EnumPersonType
	{
		Sender,
		Recipient
	}
}
