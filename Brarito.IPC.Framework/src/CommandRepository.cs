/*
 * Maps case-insensitive "command form" pairs to methods found by reflection, and runs command
 * lines on them. Execute splits the line into words, looks up the first two in the map that
 * GetForms builds on first use, and invokes the method with the remaining words. Setting
 * AssemblyPatterns clears the map under the same lock, so the next Execute scans the folder again.
 * An unknown command becomes error IPC0001, and an exception thrown inside the invoked method
 * becomes error IPC0002.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// Finds the [Command] classes in the assemblies of the application folder whose file names match
    /// AssemblyPatterns, and runs a command line on the matching [CommandForm] method.
    /// </summary>
    public static class CommandRepository
    {
        /// <summary>
        /// Lets a form be a public or non-public, instance or static method.
        /// </summary>
        private const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly object s_lock = new object();
        /// <summary>
        /// Never null: the setter turns null into an empty array, so GetForms can enumerate it
        /// directly.
        /// </summary>
        private static string[] s_patterns = new string[0];
        /// <summary>
        /// Null means not built yet; GetForms fills it and AssemblyPatterns resets it to null.
        /// </summary>
        private static Dictionary<string, MethodInfo> s_forms;

        public static string[] AssemblyPatterns
        {
            get { return s_patterns; }
            set
            {
                lock (s_lock)
                {
                    s_patterns = value ?? new string[0];
                    s_forms = null;
                }
            }
        }

        public static CommandResult Execute(string commandLine)
        {
            var result = new CommandResult();
            // Each match gives one word from group w. For "a b" or 'a b' or @'a b', the word is
            // the text between the quotes; otherwise it is a run of non-space characters. For
            // example, run 'c:\my dir' fast gives run, c:\my dir and fast.
            string[] words = Regex.Matches(commandLine ?? string.Empty, "\"(?<w>[^\"]*)\"|@?'(?<w>[^']*)'|(?<w>\\S+)").Cast<Match>().Select(m => m.Groups["w"].Value).ToArray();
            MethodInfo method;
            // The first two words pick the method, matched case-insensitively through Key. A line
            // with fewer than two words is reported as unknown.
            if (words.Length < 2 || !GetForms().TryGetValue(Key(words[0], words[1]), out method))
            {
                result.Errors.Add(new Error { Code = "IPC0001", Description = "Unknown command: " + commandLine });
                return result;
            }
            // The words after the form name, which may be an empty array.
            var context = new CommandContext { Parameters = words.Skip(2).ToArray() };
            try
            {
                // A string[] parameter gets the parameters and any other parameter gets the
                // context, so a form may take either one.
                object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(string[]) ? (object)context.Parameters : context).ToArray();
                // An instance form runs on a new object of its declaring class on each call;
                // passing true allows a non-public parameterless constructor. A non-null return
                // value becomes one message.
                object answer = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true), args);
                if (answer != null)
                    context.Messages.Add(answer.ToString());
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps what the method throws, so the inner exception holds the real
                // cause. Messages the method added before throwing are still returned.
                context.Errors.Add(new Error { Code = "IPC0002", Description = "The command failed: " + commandLine, Details = ex.InnerException.ToString() });
            }
            result.CommandMessages.AddRange(context.Messages);
            result.Errors.AddRange(context.Errors);
            return result;
        }

        private static string Key(string command, string form)
        {
            // Joins the two words with a space and lowercases them, so "Cache Clear" and "cache
            // clear" give the same key.
            return (command + " " + form).ToLowerInvariant();
        }

        private static Dictionary<string, MethodInfo> GetForms()
        {
            // The lock stops two first callers from scanning twice, and stops AssemblyPatterns
            // from resetting the map during a scan.
            lock (s_lock)
            {
                if (s_forms != null)
                    return s_forms;
                s_forms = new Dictionary<string, MethodInfo>();
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                // Each pattern is a file-name wildcard in the application base folder; Distinct
                // drops files matched by more than one pattern.
                foreach (string file in s_patterns.SelectMany(p => Directory.GetFiles(folder, p)).Distinct())
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                    {
                        var command = type.GetCustomAttribute<CommandAttribute>();
                        if (command == null)
                            continue;
                        foreach (MethodInfo method in type.GetMethods(AnyMethod))
                        {
                            var form = method.GetCustomAttribute<CommandFormAttribute>();
                            // A later method with the same command and form names replaces an
                            // earlier one.
                            if (form != null)
                                s_forms[Key(command.Name, form.Name)] = method;
                        }
                    }
                }
                return s_forms;
            }
        }
    }
}
