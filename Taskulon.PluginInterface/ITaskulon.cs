using System;
using Taskulon.Database;

namespace Taskulon.PluginInterface
{
	/// <summary>
	/// Possible Settings &amp; Options from Taskulon.
	/// </summary>
	public interface ITaskulon : Taskulon.PluginInterface.ITaskulonInterface, Taskulon.PluginInterface.ITaskulonSettings
	{
		object Options { get; }
		Version Version { get; }
	}
}
