/*
 * Builds and copies factory XML files through paths relative to the working directory.
 * SAVE_TO_FACTORY dumps every model parameter to Factory.xml, CREATE_EEPROM_FILE rewraps that
 * file's elements as Eeprom.xml, and BACKUP_FACTORIES_FILES copies both into Backup. The modes
 * therefore depend on running in that order.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;

namespace Nano3FunctionsTools
{
	/// <summary>
	/// Writes the local factory files in folder FactorySettings of the current directory.
	/// </summary>
	public static class XMLFactorySettings
	{
		public enum FactorySettingsCopyMode
		{
			SAVE_TO_FACTORY,
			CREATE_EEPROM_FILE,
			BACKUP_FACTORIES_FILES
		}

		public static void ApplyFactorySettings(IDeviceBrick systemDevice, FactorySettingsCopyMode mode)
		{
			// A mode value outside the three names matches no case and does nothing.
			switch (mode)
			{
				case FactorySettingsCopyMode.SAVE_TO_FACTORY:
					ParametersManagerBrick parameterModel = systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV12#DEV#Drive#DeviceModule.CD.ParameterModel");
					Directory.CreateDirectory("FactorySettings");
					// Each entry becomes, e.g., <Parameter Path="PRM#ACC" Value="3.5" /> under a
					// FactorySettings root; an empty model gives an empty root.
					new XElement("FactorySettings", parameterModel.Select(parameter =>
						new XElement("Parameter", new XAttribute("Path", parameter.Key), new XAttribute("Value", parameter.Value.Value)))).Save("FactorySettings/Factory.xml");
					break;

				case FactorySettingsCopyMode.CREATE_EEPROM_FILE:
					// Throws if Factory.xml was not written first; the loaded Parameter elements
					// move under an Eeprom root.
					new XElement("Eeprom", XElement.Load("FactorySettings/Factory.xml").Elements()).Save("FactorySettings/Eeprom.xml");
					break;

				case FactorySettingsCopyMode.BACKUP_FACTORIES_FILES:
					Directory.CreateDirectory("FactorySettings/Backup");
					foreach (string file in new[] { "Factory.xml", "Eeprom.xml" })
					{
						// Overwrite is on, so a rerun replaces earlier backups; a missing
						// Eeprom.xml throws after Factory.xml has already been copied.
						File.Copy("FactorySettings/" + file, "FactorySettings/Backup/" + file, true);
					}
					break;
			}
		}
	}
}
