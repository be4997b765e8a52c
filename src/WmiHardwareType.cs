namespace ImageTool
{
	// Each name is the WMI class that HwInfoUtils.GetHardwareInfo queries.
	public enum WmiHardwareType
	{
		Win32_PnPEntity
	}
}
