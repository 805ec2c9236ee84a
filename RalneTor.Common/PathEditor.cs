using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace RalneTor
{
	/// <summary>
	/// Edits a file path in a property grid with a file dialog.
	/// </summary>
	public class PathEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.FileName = value as string;
				if (dialog.ShowDialog() == DialogResult.OK)
					return dialog.FileName;
			}
			return value;
		}
	}
}
