namespace Taskulon.PluginInterface.Database
{
	/// <summary>
	/// Marks a form that a plugin hosts in a tab.
	/// </summary>
	public interface IPluggableForm
	{
	}

	/// <summary>
	/// Marks a form that a plugin owns.
	/// </summary>
	public interface IOwnedForm
	{
	}
}
