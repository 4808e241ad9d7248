/*
 * Runs the save-configuration service once on a device assembled from the command line. It then
 * prints the service's first result, the service names the drive recorded, and every file under
 * FactorySettings.
 */
using System;
using System.IO;
using CommunicationUtilities;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using Ps3ParametersManager;

namespace Nano3FactorySettings
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			DeviceBrick device = new DeviceBrick();
			Ps3ParametersManagerBrick parameterModel = new Ps3ParametersManagerBrick();
			foreach (string argument in args)
			{
				// Each argument is split on '='. "PRM#ACC=3.5" stores 3.5 under PRM#ACC, "a=b=c"
				// stores only b, and an argument with no '=' throws IndexOutOfRangeException
				// because the split has one part.
				parameterModel[argument.Split('=')[0]] = new StringAttribute { Value = argument.Split('=')[1] };
			}
			Drive drive = new Drive { Online = true };
			// These ids are the ones FactorySettingsOnline and XMLFactorySettings look up.
			device.Kernel.ElementsProvider["ATV12#DEV#Drive#DeviceModule.CD.ParameterModel"] = parameterModel;
			device.Kernel.ElementsProvider["ATV12#DEV#Drive#DeviceModule.CD.Communication"] = drive;

			Console.WriteLine(new SaveNano3ConfigurationService(device).Run()[0]);
			Console.WriteLine(string.Join(" ", drive.Services));
			if (Directory.Exists("FactorySettings"))
			{
				Console.WriteLine(string.Join(" ", Directory.GetFiles("FactorySettings", "*", SearchOption.AllDirectories)));
			}
		}
	}
}
