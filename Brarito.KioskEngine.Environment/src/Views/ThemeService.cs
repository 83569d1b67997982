using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The themes named by the ThemedControlAttribute of the controls in the assemblies registered, each with the
    /// control type for each control name.
    /// </summary>
    public class ThemeService : IThemeService
    {
        public List<ITheme> Themes { get; } = new List<ITheme>();

        public ITheme CurrentTheme { get; set; }

        /// <summary>
        /// The assembly already loaded under that file's name, or the file beside the engine; the screens that were
        /// programs (an .exe) are built here as libraries, so the name's .dll is looked for too.
        /// </summary>
        public void RegisterThemedControls(string assemblyFileName)
        {
            string name = Path.GetFileNameWithoutExtension(assemblyFileName);
            string path = new[] { assemblyFileName, name + ".dll" }.Select(file => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)).FirstOrDefault(File.Exists);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
                ?? (path != null ? Assembly.LoadFrom(path) : null);
            if (assembly == null)
            {
                LogHelper.Instance.Log("ThemeService.RegisterThemedControls: no assembly {0}", assemblyFileName);
                return;
            }
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                foreach (ThemedControlAttribute control in type.GetCustomAttributes(typeof(ThemedControlAttribute), false))
                {
                    var theme = (Theme)Themes.Find(t => t.Name == control.ThemeName);
                    if (theme == null)
                        Themes.Add(theme = new Theme(control.ThemeName));
                    theme.Controls[control.ControlName] = type;
                }
            }
        }

        /// <summary>
        /// The control type the current theme has under that control name, or null.
        /// </summary>
        public Type GetControlType(string controlName)
        {
            Type type = null;
            return controlName != null && (CurrentTheme as Theme)?.Controls.TryGetValue(controlName, out type) == true ? type : null;
        }

        private sealed class Theme : ITheme
        {
            public Theme(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public bool IsDefault { get; set; }

            public bool IsAnimated { get; set; }

            public Dictionary<string, Type> Controls { get; } = new Dictionary<string, Type>();

            /// <summary>
            /// The themes hold no styles of their own (none ship with the controls): the control keeps its own.
            /// </summary>
            public void SetStyle(Control control)
            {
            }
        }
    }
}
