/*
 * A fixed-size dialog shows a message with an OK button, plus a Cancel button when canCancel is
 * set. ShowModal always builds it with Cancel and reduces the Windows answer to ModalResult.
 */
using System.Drawing;
using System.Windows.Forms;
using ArchitectureLayer.Services;

namespace Nano3FunctionsTools
{
	public class AskForFactorySettingsScreen : Form
	{
		public enum ModalResult
		{
			OK,
			CANCEL
		}

		protected AskForFactorySettingsScreen(string text, bool canCancel)
		{
			Text = "Factory settings";
			ClientSize = new Size(380, 110);
			Controls.Add(new Label { Text = text, Bounds = new Rectangle(12, 12, 356, 54) });
			// With Cancel present, OK sits at x 212 to leave room for Cancel at 293; alone, OK
			// takes 293. AcceptButton lets Enter answer OK.
			Controls.Add((Button)(AcceptButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(canCancel ? 212 : 293, 75) }));
			if (canCancel)
			{
				Controls.Add((Button)(CancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 75) }));
			}
		}

		public static ModalResult ShowModal(Kernel kernel, object param)
		{
			using (AskForFactorySettingsScreen screen = new AskForFactorySettingsScreen(param.ToString(), true))
			{
				// Any result but OK, including closing the window, maps to CANCEL; a null param
				// throws before the dialog is shown.
				return (screen.ShowDialog() == DialogResult.OK) ? ModalResult.OK : ModalResult.CANCEL;
			}
		}
	}
}
