/*
 * Connects the GX driver to the host: loading registers the GXDriver type under a display name
 * with the hardware registry service, and unloading removes it again. The plugin stores no
 * settings and offers no config panel.
 */
using System;

using LcdStudio.Core.Services;

using System.Windows.Forms;
using LcdStudio.CoreInterfaces;
using System.Xml;

namespace GX3
{
    public class GX3Plugin : LcdStudio.CoreInterfaces.IPlugin
    {
        #region IPlugin Members

        public void SerializeSettings(System.Xml.XmlNode configNode)
        {
            
        }

        public Control ConfigPanel
        {
            get { return null; }
        }

        public bool Serializable
        {
            get { return true; }
        }
        public void Unload(XmlNode configNode)
        {
            IHardwareRegistry reg = (IHardwareRegistry)ServiceManager.GetService(typeof(LcdStudio.Core.Services.IHardwareRegistry));
            // Unload skips unregistering when no registry service is found, while Initialize
            // assumes one is there.
            if (reg!=null)
            {
                reg.UnRegister(typeof(GXDriver));
            }
        }

        public void Initialize(XmlNode configNode)
        {
            IHardwareRegistry reg = (IHardwareRegistry)ServiceManager.GetService(typeof(LcdStudio.Core.Services.IHardwareRegistry));
            reg.Register(typeof(GXDriver), "GarleVio GX Series 3.0 Driver");
        }

        #endregion
    }
}
