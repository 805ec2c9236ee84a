/*
 * Exposes the tree viewer to the plugin host. The host hands in its ITaskulon through the
 * write-only Taskulon property, and CreateForm passes whatever was last set (null if nothing was)
 * to a new PForm. Title reports "TaskList" and Type reports TAB_RUNDONTSHOW.
 */
using System;
using System.Windows.Forms;

namespace Taskulon.TreeViewer
{
    public class TreeViewerPlugin : Taskulon.PluginInterface.Plugin
	{
        private Taskulon.PluginInterface.ITaskulon _taskulon;

        public TreeViewerPlugin() : base()
        {
        }

        public override Taskulon.PluginInterface.ITaskulon Taskulon
        {
            set
            {
                _taskulon = value;
            }
        }

        public override System.Windows.Forms.Form CreateForm()
        {
            return new PForm(_taskulon);
        }

        public override string Title
        {
            get
            {
                return "TaskList";
            }
        }

        public override Taskulon.PluginInterface.PluginType Type
        {
            get
            {
                return global::Taskulon.PluginInterface.PluginType.TAB_RUNDONTSHOW;
            }
        }
	}

} //  namespace
