using TORDABEX.Common;
using System;
using System.Drawing;
using VideoOS.Platform;

namespace FlySenseMonitor {
    public class Resources {
        public static Icon DefaultIcon {
            get {
                return SystemIcons.Question;
            }
        }

        public static Image MainImage {
            get {
                return Globals.GetPic("plugin_icon",DefaultIcon).ToBitmap();
            }
        }

        public static string MainText {
            get {
                return Globals.Traduce("device_name", "");
            }
        }

        public static Guid DeviceItemKind {
            get {
                // From the fixed name, not the translated MainText, so that stored items keep their kind.
                return Globals.GetUIDFromString("FlySense");
            }
        }

        public static string MainTextPlural {
            get {
                return Globals.Traduce("device_name_plural", MainText);
            }
        }

        public static Icon MainIcon
        {
            get
            {
                return Globals.GetPic("plugin_icon", DefaultIcon);
            }
        }
    }
}
