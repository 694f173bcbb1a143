// Stand-in for Decal: replaces Decal.Adapter's plugin base, attributes and event arguments, and the
// part of Decal's core that loads a plugin, builds its view, wires it and passes on the chat bar.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Decal.Adapter.Wrappers;

namespace Decal.Adapter
{
    public abstract class PluginBase
    {
        public string Path;
        public CoreManager Core;
        public PluginHost Host;

        protected internal abstract void Startup();
        protected internal abstract void Shutdown();
    }

    public class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
        }
    }

    public class ViewAttribute : Attribute
    {
        public readonly string Resource;

        public ViewAttribute(string resource)
        {
            Resource = resource;
        }
    }

    public class WireUpControlEventsAttribute : Attribute
    {
    }

    public class ControlReferenceAttribute : Attribute
    {
        public readonly string Control;

        public ControlReferenceAttribute(string control)
        {
            Control = control;
        }
    }

    public class ControlEventAttribute : Attribute
    {
        public readonly string Control;
        public readonly string EventName;

        public ControlEventAttribute(string control, string eventName)
        {
            Control = control;
            EventName = eventName;
        }
    }

    public class ChatParserInterceptEventArgs : EventArgs
    {
        public string Text;
        public bool Eat;
    }

    public class ListSelectEventArgs : EventArgs
    {
        public int Row;
        public int Column;
    }

    public class CoreManager
    {
        PluginBase plugin;

        public readonly WorldFilter WorldFilter = new WorldFilter();
        public readonly HooksWrapper Actions = new HooksWrapper();
        public readonly Dictionary<string, object> Controls = new Dictionary<string, object>();

        public event EventHandler<ChatParserInterceptEventArgs> CommandLineText;

        public void Load(Assembly assembly, string path)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(PluginBase)))
                {
                    plugin = (PluginBase)Activator.CreateInstance(type);
                }
            }
            Type pluginType = plugin.GetType();
            plugin.Path = path;
            plugin.Core = this;
            plugin.Host = new PluginHost { Actions = Actions };

            XmlDocument view = new XmlDocument();
            view.Load(assembly.GetManifestResourceStream(pluginType.GetCustomAttribute<ViewAttribute>().Resource));
            // Only List controls get their own wrapper here and every other named control becomes
            // a StaticWrapper, whereas Decal builds a matching wrapper for each control type, such
            // as buttons and checkboxes.
            foreach (XmlElement control in view.SelectNodes("//control[@name]"))
            {
                if (control.GetAttribute("progid").Equals("DecalControls.List"))
                {
                    Controls[control.GetAttribute("name")] = new ListWrapper(control.SelectNodes("column").Count);
                }
                else //DecalControls.StaticText
                {
                    Controls[control.GetAttribute("name")] = new StaticWrapper();
                }
            }

            BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (FieldInfo field in pluginType.GetFields(members))
            {
                ControlReferenceAttribute reference = field.GetCustomAttribute<ControlReferenceAttribute>();
                if (reference != null)
                {
                    field.SetValue(plugin, Controls[reference.Control]);
                }
            }
            if (pluginType.IsDefined(typeof(WireUpControlEventsAttribute)))
            {
                foreach (MethodInfo method in pluginType.GetMethods(members))
                {
                    ControlEventAttribute handler = method.GetCustomAttribute<ControlEventAttribute>();
                    if (handler != null)
                    {
                        object control = Controls[handler.Control];
                        EventInfo controlEvent = control.GetType().GetEvent(handler.EventName);
                        controlEvent.AddEventHandler(control, Delegate.CreateDelegate(controlEvent.EventHandlerType, plugin, method));
                    }
                }
            }
            plugin.Startup();
        }

        public void Unload()
        {
            plugin.Shutdown();
        }

        //the chat bar: typed text that no handler eats goes on to the game's chat parser
        public void Type(string text)
        {
            ChatParserInterceptEventArgs e = new ChatParserInterceptEventArgs { Text = text };
            if (CommandLineText != null)
            {
                CommandLineText(this, e);
            }
            if (!e.Eat)
            {
                Actions.InvokeChatParser(text);
            }
        }
    }
}
