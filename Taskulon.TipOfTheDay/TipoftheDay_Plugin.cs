/*
 * Provides a tip-of-the-day window that opens either at startup or from the menu, chosen by a
 * stored flag. The host must be assigned through the Taskulon setter first, because that setter
 * builds the preferences that Type and CreateForm read. Preferences keep no values of their own
 * and read and write string settings in the host's "Taskulon" section.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Taskulon.PluginInterface;

namespace Taskulon.TipOfTheDay
{
    public class Tipoftheday_plugin : Plugin
    {
        private ITaskulon _taskulon;

        private Prefrences _prefrences;

        public override string Title => "TipOfTheDay";

        public override ITaskulon Taskulon
        {
            set
            {
                _taskulon = value;
                // The preferences are rebuilt around each newly assigned host.
                _prefrences = new Prefrences(_taskulon);
            }
        }

        public override PluginType Type
        {
            get
            {
                // An absent flag reads as true, so tips show on start until the flag is set to
                // false.
                if (_prefrences.DidYouKnow)
                    return PluginType.WINDOW_SHOWONSTART;
                else
                    return PluginType.WINDOW_SHOWONMENU;
            }
        }

        public override Form CreateForm()
        {
            return new TipForm(_prefrences);
        }

        public struct Prefrences
        {
            private ITaskulon _taskulon;

            public Prefrences(ITaskulon taskulon)
            {
                this._taskulon = taskulon;
            }

            [Browsable(false)]
            public Point LocationTips
            {
                get
                {
                    // With no stored coordinates, the host window's current location is used,
                    // which needs the host to be a Form; stored text must parse as an integer.
                    return new
                    Point(Int32.Parse(_taskulon.GetSetting("Taskulon", "LocationTipsX",
                        ((Form)_taskulon).Location.X.ToString())),
                    Int32.Parse(_taskulon.GetSetting("Taskulon", "LocationTipsY",
                        ((Form)_taskulon).Location.Y.ToString())));
                }
                set
                {
                    _taskulon.SetSetting("Taskulon", "LocationTipsX", value.X.ToString());
                    _taskulon.SetSetting("Taskulon", "LocationTipsY", value.Y.ToString());
                }
            }

            [Browsable(false)]
            public bool DidYouKnow
            {
                get
                {
                    // The default true.ToString() is "True", which bool.Parse accepts.
                    return bool.Parse(this._taskulon
                    .GetSetting("Taskulon", "DidYouKnow", true.ToString()));
                }
                set
                {
                    this._taskulon.SetSetting("Taskulon", "DidYouKnow", value.ToString());
                }
            }
        }//Prefrences
    }
}
