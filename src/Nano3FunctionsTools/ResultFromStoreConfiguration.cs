/*
 * A message screen with only an OK button, shown modally and disposed on close; its answer is not
 * returned.
 */
using ArchitectureLayer.Services;

namespace Nano3FunctionsTools
{
	public class ResultFromStoreConfiguration : AskForFactorySettingsScreen
	{
		private ResultFromStoreConfiguration(string message)
			: base(message, false)
		{
		}

		public static void ShowModal(Kernel kernel, string message)
		{
			using (ResultFromStoreConfiguration screen = new ResultFromStoreConfiguration(message))
			{
				screen.ShowDialog();
			}
		}
	}
}
