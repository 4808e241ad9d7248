/*
 * Wraps the drive registered under the communication id. It reports whether the drive is online,
 * reads its factory-settings mode as DRIVE or OEM, and asks it to run a named service.
 */
using CommunicationUtilities;
using DD.SysDev.Architecture;

namespace Nano3FunctionsTools
{
	public enum FactorySettingsMode
	{
		DRIVE,
		OEM
	}

	public class FactorySettingsOnline
	{
		public enum FactorySettingsOnlineMode
		{
			SAVE,
			GENERATE_ZIP
		}

		private readonly Drive drive;

		public FactorySettingsOnline(IDeviceBrick systemDevice)
		{
			drive = systemDevice.Kernel.ElementsProvider.GetElement<Drive>("ATV12#DEV#Drive#DeviceModule.CD.Communication");
		}

		public bool IsOnline()
		{
			return drive.Online;
		}

		public FactorySettingsMode GetFactorySettingsMode()
		{
			// The int is cast unchecked, so a mode of 2 gives an unnamed FactorySettingsMode value
			// rather than an error.
			return (FactorySettingsMode)drive.FactorySettingsMode;
		}

		public object[] ExecuteFactorySettingsService(FactorySettingsOnlineMode mode)
		{
			// The enum name is the service name, e.g. SAVE or GENERATE_ZIP, and the drive's reply
			// is wrapped in a one-element array.
			return new object[] { drive.RunService(mode.ToString()) };
		}
	}
}
