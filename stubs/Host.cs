// Stand-in for the host framework, its wait box and the drive: only the members the service uses.
using System.Collections.Generic;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ArchitectureLayer.Architecture
{
	public interface IArchitectureElement
	{
		Kernel Kernel { get; }
	}
}

namespace ArchitectureLayer.Services
{
	public class Kernel
	{
		public ElementsProvider ElementsProvider = new ElementsProvider();
	}

	public class ElementsProvider : Dictionary<string, object>
	{
		public T GetElement<T>(string id) where T : class
		{
			return ContainsKey(id) ? this[id] as T : null;
		}
	}
}

namespace DD.SysDev.Architecture
{
	public interface IDeviceBrick : IArchitectureElement
	{
		IDeviceBrick ParentDevice { get; }
		ParametersManagerBrick ExtraDataParametersManager { get; }
	}

	public class DeviceBrick : IDeviceBrick
	{
		public IDeviceBrick ParentDevice { get; set; }
		public Kernel Kernel { get; } = new Kernel();
		public ParametersManagerBrick ExtraDataParametersManager { get; } = new ParametersManagerBrick();
	}
}

namespace DD.SysDev.Device
{
	public abstract class FunctionService
	{
		protected string functionModelId;
		protected Kernel kernel;

		protected FunctionService(string functionModelId, string serviceId, IArchitectureElement serviceOwner)
		{
			this.functionModelId = functionModelId;
			kernel = serviceOwner.Kernel;
		}

		public virtual bool BeforeRun(params object[] arguments)
		{
			return true;
		}

		public virtual object[] AfterRun(bool interupted, params object[] arguments)
		{
			return arguments;
		}

		protected abstract bool ExecuteFunction();

		public object[] Run()
		{
			bool interrupted = !BeforeRun();
			return AfterRun(interrupted, !interrupted && ExecuteFunction());
		}
	}
}

namespace DD.FM.Architecture
{
	public class FunctionsManagerBrick
	{
	}
}

namespace ParametersManager.Architecture
{
	public class ParametersManagerBrick : Dictionary<string, StringAttribute>
	{
		public object GetAttribute(string path)
		{
			if (!ContainsKey(path))
			{
				Add(path, new StringAttribute());
			}
			return this[path];
		}
	}
}

namespace Ps3ParametersManager
{
	public class Ps3ParametersManagerBrick : ParametersManagerBrick
	{
		private bool consistencyDisabled;

		public bool DisableConsistency()
		{
			bool wasEnabled = !consistencyDisabled;
			consistencyDisabled = true;
			return wasEnabled;
		}

		public void EnableConsistency()
		{
			consistencyDisabled = false;
		}
	}
}

namespace ParametersManager.Valorizations.Attributes
{
	public class StringAttribute
	{
		public string Value = "";

		public void ChangeFromString(object sender, string value)
		{
			Value = value;
		}
	}
}

namespace CommunicationUtilities
{
	public class Drive
	{
		public bool Online;
		public int FactorySettingsMode;
		public List<string> Services = new List<string>();

		public bool RunService(string name)
		{
			if (Online)
			{
				Services.Add(name);
			}
			return Online;
		}
	}

	public class PleaseDialogBoxManager
	{
		private readonly Form box = new Form { Text = "Please wait..." };

		public PleaseDialogBoxManager(DeviceBrick device)
		{
		}

		public void LaunchWaitDialogBox()
		{
			box.Show();
			box.Refresh();
		}

		public void CloseWaitDialogBox()
		{
			box.Close();
		}
	}
}
