/*
 * Saves the current configuration as factory settings, first on a connected drive and then into
 * the offline factory files. BeforeRun clears the status-bar warning and shows the store label.
 * ExecuteFunction asks the user to confirm, then runs the online save and, only if it succeeds,
 * the offline save, both under a wait dialog. It then shows the outcome, and AfterRun blanks both
 * labels. m_ErrorMessage is shared state: each save step overwrites it, and the result dialog
 * reports whatever the last step left.
 */
using System;
using DD.SysDev.Architecture;
using ArchitectureLayer.Services;
using CommunicationUtilities;
using SaveNano3ConfigurationService.Properties;
using ParametersManager.Architecture;
using Ps3ParametersManager;
using DD.FM.Architecture;
using ParametersManager.Valorizations.Attributes;
using Nano3FunctionsTools;


namespace Nano3FactorySettings
{
	public class SaveNano3ConfigurationService : DD.SysDev.Device.FunctionService
	{
		private const string _ServiceId = "SaveNano3ConfigurationService";
		public const string _functionModelId = "SaveNano3ConfigurationService";
		/// <summary>
		/// Message shown by ResultFromSave; each save step rewrites it, so only the last step's
		/// outcome is reported.
		/// </summary>
		private string m_ErrorMessage = Resources.ErrorNoError;

		private const string WARNINGLABEL_PATH = "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text";
		private const string CURRENTOPERATION_LABEL = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";

		StringAttribute warningLabelAttribute;
		StringAttribute currentOperationLabelAttribute;

		// online manager for factory settings
		private readonly FactorySettingsOnline factorySettingsOnline;

		//System Device
		private readonly IDeviceBrick systemDevice;
		//Function manager of user functions
		private readonly FunctionsManagerBrick functionManager;

		public SaveNano3ConfigurationService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
			: base(_functionModelId, _ServiceId, serviceOwner)
		{
			systemDevice = GetRootDevice((DeviceBrick)serviceOwner);

			functionModelId = _functionModelId;

			factorySettingsOnline = new FactorySettingsOnline(systemDevice);

			functionManager = systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV12#FunctionModule#FunctionModule.DD.UserFunctions");
		}


		/// <summary>
		/// Climbs ParentDevice links until a device has no parent or is its own parent; the
		/// self-parent check stops an endless loop on a device that points at itself.
		/// </summary>
		protected IDeviceBrick GetRootDevice(DeviceBrick _deviceBrick)
		{
			IDeviceBrick currentDevice = _deviceBrick;

			while ((currentDevice.ParentDevice != null) && (currentDevice.ParentDevice != currentDevice))
			{
				currentDevice = currentDevice.ParentDevice;
			}

			return currentDevice;
		}

		public override bool BeforeRun(params object[] arguments)
		{
			warningLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute(WARNINGLABEL_PATH);
			// Blanks any earlier warning before the store label is shown for the run.
			warningLabelAttribute.ChangeFromString(this, "");

			currentOperationLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute(CURRENTOPERATION_LABEL);
			currentOperationLabelAttribute.ChangeFromString(this, Resources.StoreCurrentOperationLabel);

			return base.BeforeRun(string.Empty);
		}

		public override object[] AfterRun(bool interupted, params object[] arguments)
		{
			// Both labels are blanked whether or not the run was interrupted.
			warningLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute(WARNINGLABEL_PATH);
			warningLabelAttribute.ChangeFromString(this, "");

			currentOperationLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute(CURRENTOPERATION_LABEL);
			currentOperationLabelAttribute.ChangeFromString(this, "");

			return base.AfterRun(interupted, arguments);
		}


		protected override bool ExecuteFunction()
		{
			bool result = true;

			// If the user does not confirm, nothing is saved, no result dialog appears and true is
			// returned.
			if (AskForSave(Resources.AskForSave))
			{
				PleaseDialogBoxManager pdbm = new PleaseDialogBoxManager((DeviceBrick)systemDevice);

				pdbm.LaunchWaitDialogBox();

				result = result && SaveConfigurationOnline();

				// When the drive is not online, SaveConfigurationOnline returns true, so the
				// offline save still runs.
				if (result)
				{
					result = result && SaveConfigurationOffLine();
				}

				pdbm.CloseWaitDialogBox();

				ResultFromSave();
			}

			return result;
		}


		
		#region private methods
		
		private bool SaveConfigurationOnline()
		{
			bool result = true;

			m_ErrorMessage = Resources.ErrorNoError;

			// When not online, result stays true and the message stays ErrorNoError.
			if (factorySettingsOnline.IsOnline())
			{

				object[] res = null;

				// DRIVE runs the SAVE service and fails unless res[0] is true. OEM sets its
				// message but keeps result true, and leaves res null so no zip is generated. Any
				// other mode fails.
				switch (factorySettingsOnline.GetFactorySettingsMode())
				{
					case FactorySettingsMode.DRIVE:
						res = factorySettingsOnline.ExecuteFactorySettingsService(FactorySettingsOnline.FactorySettingsOnlineMode.SAVE);

						if ((res == null)
							|| (res.Length <= 0)
							|| ((bool)res[0] != true))
						{
							m_ErrorMessage = Resources.ErrorOnlineSave;
							result = false;
						}
						break;

					case FactorySettingsMode.OEM:
						m_ErrorMessage = Resources.ErrorCanDoSaveInOemMode;
						break;

					default:
						m_ErrorMessage = Resources.ErrorOnlineSave;
						result = false;
						break;
				}


				// Reached only after a successful DRIVE save; the zip step then sets the final
				// result and message.
				if ( (res != null)
					&& res.Length > 0
					&& (bool)res[0])
				{
					res = factorySettingsOnline.ExecuteFactorySettingsService(FactorySettingsOnline.FactorySettingsOnlineMode.GENERATE_ZIP);
					result = (res != null) && (res.Length > 0) && (bool)res[0];
					m_ErrorMessage = result ? Resources.ErrorNoError : Resources.ErrorOnlineSave;
				}
			}


			return result;
		}

		private bool SaveConfigurationOffLine()
		{
			bool saveOk = false;

			// Preset to the failure message so that a false return reports an offline error. This
			// covers a non-Ps3 parameter manager and a refused DisableConsistency.
			m_ErrorMessage = Resources.ErrorOfflineSave;

			ParametersManagerBrick pmb = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV12#DEV#Drive#DeviceModule.CD.ParameterModel");

			if (pmb is Ps3ParametersManagerBrick)
			{
				Ps3ParametersManagerBrick ps3PM = pmb as Ps3ParametersManagerBrick;
				if (ps3PM.DisableConsistency() == true)
				{
					// The three copy modes run in this order; an exception in any of them skips
					// the rest and reports failure.
					try
					{
						XMLFactorySettings.ApplyFactorySettings(systemDevice, XMLFactorySettings.FactorySettingsCopyMode.SAVE_TO_FACTORY);
						XMLFactorySettings.ApplyFactorySettings(systemDevice, XMLFactorySettings.FactorySettingsCopyMode.CREATE_EEPROM_FILE);
						XMLFactorySettings.ApplyFactorySettings(systemDevice, XMLFactorySettings.FactorySettingsCopyMode.BACKUP_FACTORIES_FILES);

						m_ErrorMessage = Resources.ErrorNoError;
						saveOk = true;
					}
					catch (Exception)
					{
						m_ErrorMessage = Resources.ErrorOfflineSave;
						saveOk = false;
					}
					finally
					{
						// Consistency is re-enabled whether the copies succeeded or threw.
						ps3PM.EnableConsistency();
					}
				}
			}

			return saveOk;
		}

		private bool AskForSave(object param)
		{
			// Only an OK result from the confirmation screen counts as consent to save.
			return (AskForFactorySettingsScreen.ShowModal(kernel, param) == AskForFactorySettingsScreen.ModalResult.OK);

		}

		private void ResultFromSave()
		{
			// Shows m_ErrorMessage, which may be a no-error text, the OEM notice or a failure
			// message.
			ResultFromStoreConfiguration.ShowModal(kernel, m_ErrorMessage);
		}

		#endregion private methods
	}
}
