// Stand-in for the host program that loads display plug-ins: only the members this plug-in and
// the example call. The host itself is not on these machines and is not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace LcdStudio.CoreInterfaces
{
    public interface IPlugin
    {
        void SerializeSettings(XmlNode configNode);
        Control ConfigPanel { get; }
        bool Serializable { get; }
        void Unload(XmlNode configNode);
        void Initialize(XmlNode configNode);
    }
}

namespace LcdStudio.Core.Services
{
    public interface IHardwareRegistry
    {
        void Register(Type driver, string name);
        void UnRegister(Type driver);
    }

    /// <summary>
    /// The host's registry: each registered driver type with its display name.
    /// </summary>
    public class HardwareRegistry : IHardwareRegistry
    {
        public readonly Dictionary<Type, string> Drivers = new Dictionary<Type, string>();

        public void Register(Type driver, string name)
        {
            Drivers[driver] = name;
        }

        public void UnRegister(Type driver)
        {
            Drivers.Remove(driver);
        }
    }

    public static class ServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void AddService(Type type, object service)
        {
            services[type] = service;
        }

        public static object GetService(Type type)
        {
            object service;
            services.TryGetValue(type, out service);
            return service;
        }
    }
}

namespace LcdStudio.Core.InternalPlugins
{
    public abstract class AbstractGraphicDisplay
    {
        public abstract void OpenDisplay();
        public abstract void CloseDisplay();
        public abstract void DrawFrame(Bitmap b);
        public abstract void SetBacklight(int r, int g, int b);
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract LcdStudio.Base.Fps DefaultFPS { get; }
    }
}

namespace LcdStudio.Base
{
    public enum Fps
    {
        Fps_4
    }
}
