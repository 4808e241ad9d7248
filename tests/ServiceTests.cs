/*
 * xUnit tests run SaveNano3ConfigurationService end to end inside a new temporary working
 * directory. A timer answers the service's modal screens and records each screen's text. Every
 * test instance builds its own device, a parameter model holding PRM#ACC=3.5 and an online drive,
 * registered under the ids the helpers read. The assertions cover which drive services ran, the
 * order of screens, the status-bar text, and which factory files exist.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommunicationUtilities;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using Ps3ParametersManager;
using SaveNano3ConfigurationService.Properties;
using Xunit;

namespace Nano3FactorySettings
{
	public class ServiceTests
	{
		private const string WARNING = "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text";
		private const string CURRENT_OPERATION = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";

		private readonly DeviceBrick device = new DeviceBrick();
		private readonly Ps3ParametersManagerBrick parameterModel = new Ps3ParametersManagerBrick();
		private readonly Drive drive = new Drive { Online = true };
		private readonly List<string> screens = new List<string>();
		private string statusBarWhileAsked;

		public ServiceTests()
		{
			// Switching the process's working directory makes the relative FactorySettings paths
			// land in an empty folder, so each test starts with no factory files.
			Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
			parameterModel["PRM#ACC"] = new StringAttribute { Value = "3.5" };
			device.Kernel.ElementsProvider["ATV12#DEV#Drive#DeviceModule.CD.ParameterModel"] = parameterModel;
			device.Kernel.ElementsProvider["ATV12#DEV#Drive#DeviceModule.CD.Communication"] = drive;
		}

		private string StatusBar()
		{
			// Operation and warning are joined by '|', so two empty fields read "|".
			return device.ExtraDataParametersManager[CURRENT_OPERATION].Value + "|" + device.ExtraDataParametersManager[WARNING].Value;
		}

		private bool Run(DialogResult answer = DialogResult.OK)
		{
			// A WinForms timer ticks on the UI thread while ShowDialog pumps messages, so it can
			// answer dialogs the service opens synchronously inside Run.
			using (Timer timer = new Timer { Interval = 50, Enabled = true })
			{
				timer.Tick += delegate
				{
					// Only modal forms still awaiting an answer are taken, so no dialog is
					// recorded twice. ToList copies the collection first because setting
					// DialogResult closes forms and changes OpenForms.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.DialogResult == DialogResult.None).ToList())
					{
						// Captured only at the first dialog, while the operation is still under
						// way.
						statusBarWhileAsked = statusBarWhileAsked ?? StatusBar();
						// Controls[0] is the message label that AskForFactorySettingsScreen adds
						// first.
						screens.Add(form.Controls[0].Text);
						form.DialogResult = answer;
					}
				};
				return (bool)new SaveNano3ConfigurationService(device).Run()[0];
			}
		}

		/// <summary>
		/// Online in DRIVE mode (0), the service runs SAVE then GENERATE_ZIP on the drive. Offline,
		/// or in OEM mode (1), nothing runs on the drive. Every row still asks, reports no error
		/// and writes all four files.
		/// </summary>
		[Theory]
		[InlineData(true, 0, "SAVE GENERATE_ZIP")]
		[InlineData(false, 0, "")]
		[InlineData(true, 1, "")]
		public void SavesOnTheDriveInDriveModeThenWritesTheFiles(bool online, int mode, string services)
		{
			drive.Online = online;
			drive.FactorySettingsMode = mode;

			Assert.True(Run());

			Assert.Equal(services, string.Join(" ", drive.Services));
			Assert.Equal(new[] { Resources.AskForSave, Resources.ErrorNoError }, screens);
			Assert.All(new[] { "Factory.xml", "Eeprom.xml", "Backup/Factory.xml", "Backup/Eeprom.xml" },
				file => Assert.Contains("<Parameter Path=\"PRM#ACC\" Value=\"3.5\" />", File.ReadAllText("FactorySettings/" + file)));
		}

		[Fact]
		public void StatusBarShowsTheOperationWhileRunningAndIsClearedAfter()
		{
			device.ExtraDataParametersManager[WARNING] = new StringAttribute { Value = "old" };

			Run();

			// While the question is shown, the operation label is set and the old warning is
			// already cleared, giving "label|".
			Assert.Equal(Resources.StoreCurrentOperationLabel + "|", statusBarWhileAsked);
			Assert.Equal("|", StatusBar());
		}

		/// <summary>
		/// Mode 2 is neither DRIVE nor OEM and ends on the online-save error; disabled consistency
		/// ends on the offline-save error; cancelling ends at the first question.
		/// </summary>
		[Theory]
		[InlineData(2, false, DialogResult.OK, "ErrorOnlineSave")]
		[InlineData(0, true, DialogResult.OK, "ErrorOfflineSave")]
		[InlineData(0, false, DialogResult.Cancel, "AskForSave")]
		public void WritesNoFileWhenRefusedOrCancelled(int mode, bool consistencyDisabled, DialogResult answer, string lastScreen)
		{
			drive.FactorySettingsMode = mode;
			if (consistencyDisabled)
			{
				parameterModel.DisableConsistency();
			}

			// Only a cancelled run answers true.
			Assert.Equal(answer == DialogResult.Cancel, Run(answer));

			Assert.Equal(Resources.ResourceManager.GetString(lastScreen), screens.Last());
			// In each row the fresh directory must still lack a FactorySettings folder.
			Assert.False(Directory.Exists("FactorySettings"));
		}
	}
}
