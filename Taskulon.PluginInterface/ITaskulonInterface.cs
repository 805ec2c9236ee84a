/*
 * Declares what the host exposes to plugins: the loaded plugins, the task database, and opening or
 * closing task detail windows.
 */
namespace Taskulon.PluginInterface
{
	public interface ITaskulonInterface
	{
		IPlugin[] Plugins { get; }
		Taskulon.Database.Tasks TasksDB { get; }
		void NewDetailWindow(Taskulon.Database.Tasks.TaskListRow myRow, bool focus);
		void KillDetailWindows();
	}
}
