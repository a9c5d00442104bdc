/*
 * Groups enumerations for device category, Android store type and iPhone model.
 */
using UnityEngine;

namespace LanmeTia
{
	//device for user
	public enum DeviceType
	{
		Phone, Tablet, Laptop, Desktop, Watch, Glass
	}

	public enum AndroidType
	{
		Google, Kindle
	}

	public enum iPhoneType
	{
		iPad,
		iPad2,
		iPad3,
		iPhone4,
		iPhone4s,
		iPhone5
	}
}
