/*
 * Reads device data from WMI to find serial ports. One helper lists Plug and Play entries whose
 * Name contains "(COM". Another pulls the port name out of such an entry. A third confirms that a
 * port belongs to a USB device with a given vendor and product ID.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace ImageTool
{
	public static class HwInfoUtils
	{
		/* get hardware info by wmi */
		public static List<string> GetHardwareInfo(WmiHardwareType hardType, string propKey, string pattern)
		{
			bool exception = false;
			List<string> list = new List<string>();

			try
			{
				// The enum value's name is used as the WMI class name in the query.
				using (var searcher = new ManagementObjectSearcher("select * from " + hardType))
				{
					foreach (ManagementObject mo in searcher.Get())
					{
						if ((mo.Properties[propKey].Value != null) &&
							mo.Properties[propKey].Value.ToString().Contains(pattern))
						{
							list.Add(mo.Properties[propKey].Value.ToString());
						}
					}
				}
			}
			catch (Exception e)
			{
				exception = true;
				Console.WriteLine("Fail to get hardware info: " + e.Message);
			}

			// A failed query returns null, while a query with no matches returns an empty list, so
			// callers must check for both.
			if (exception == false)
			{
				return list;
			}

			return null;
		}

		public static List<string> GetSerialPortInfo()
		{
			return GetHardwareInfo(WmiHardwareType.Win32_PnPEntity, "Name", "(COM");
		}

		public static string GetSerialPortName(string portInfo)
		{
			string portName = null;
			if (string.IsNullOrEmpty(portInfo) == false)
			{
				int index = portInfo.IndexOf("(COM");
				if (index >= 0)
				{
					// "USB Serial (COM3)" gives "COM3)" after the parenthesis, and trimming ')'
					// leaves "COM3". Input without "(COM" gives null.
					portName = portInfo.Substring(index + 1).Trim(')');
				}
			}

			return portName;
		}

		/* compare VID and PID between portName and device */
		public static bool CheckSerialPortID(string portName, UInt16 vid, ushort pid)
		{
			bool ret = false;
			ConnectionOptions connection = new ConnectionOptions();
			ManagementScope scope = new ManagementScope(new ManagementPath("\\\\.\\root\\cimv2"), connection);
			ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_SerialPort");
			ManagementObjectSearcher search = new ManagementObjectSearcher(scope, query);

			ManagementObjectCollection queryCollection = search.Get();
			foreach (ManagementObject mo in queryCollection)
			{
				// Matching on "(COM3)" including the parentheses keeps COM3 from matching a
				// caption that shows COM30.
				if ((mo["Caption"] != null) &&
					mo["Caption"].ToString().Contains(string.Format("({0})", portName)) &&
					(mo["PNPDeviceID"] != null))
				{
					string pnpDeviceID = mo["PNPDeviceID"].ToString();
					// The IDs are written as four uppercase hex digits followed by a backslash;
					// vid 0x0ABC and pid 0x12 give "USB\VID_0ABC&PID_0012\". Any matching port
					// returns true. WMI errors are not caught here.
					string pattern = string.Format("USB\\VID_{0:X4}&PID_{1:X4}\\", vid, pid);
					if (pnpDeviceID.StartsWith(pattern))
					{
						ret = true;
					}
				}
			}
			queryCollection.Dispose();
			search.Dispose();

			return ret;
		}
	}
}
