using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brarito.KioskEngine.PreferenceManager.Preferences;

namespace Brarito.KioskEngine.PreferenceManager
{
    /// <summary>
    /// The preference manager's window: the [PreferencePage] pages of this assembly as a tree by their Path
    /// (ordered by TreeOrder); the page selected is hosted beside the tree and loads its values. Each page saves
    /// and refreshes through its own header; its pop-out command shows it in a window of its own.
    /// </summary>
    public class PreferenceManagerWindow : Window
    {
        private readonly TreeView m_tree = new TreeView { MinWidth = 250 };
        private readonly ContentControl m_page = new ContentControl();

        public PreferenceManagerWindow()
        {
            Title = "Kiosk Engine Preference Manager";
            Width = 1200;
            Height = 800;
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(m_page, 1);
            grid.Children.Add(m_tree);
            grid.Children.Add(m_page);
            Content = grid;
            foreach (var item in BuildTree(FindPages()))
                m_tree.Items.Add(item);
            m_tree.SelectedItemChanged += (sender, e) => Show((e.NewValue as TreeViewItem)?.Tag as PreferencePage);
            CommandBindings.Add(new CommandBinding(PreferenceManagerCommands.PopOutCommand, (sender, e) => PopOut()));
        }

        /// <summary>
        /// The pages of this assembly, by TreeOrder.
        /// </summary>
        public static List<PreferencePage> FindPages()
        {
            return typeof(PreferenceManagerWindow).Assembly.GetTypes()
                .Select(type => new { type, attribute = type.GetCustomAttribute<PreferencePageAttribute>() })
                .Where(page => page.attribute != null && typeof(IPreferencePageHost).IsAssignableFrom(page.type))
                .Select(page => new PreferencePage
                {
                    Name = page.attribute.Name,
                    Path = page.attribute.Path,
                    TreeOrder = page.attribute.TreeOrder,
                    PreferencePageHostType = page.attribute.HostType ?? page.type
                })
                .OrderBy(page => page.TreeOrder)
                .ToList();
        }

        /// <summary>
        /// One tree item per Path segment; a page's item is the last segment of its Path.
        /// </summary>
        private static List<TreeViewItem> BuildTree(IEnumerable<PreferencePage> pages)
        {
            var roots = new List<TreeViewItem>();
            foreach (var page in pages)
            {
                ItemCollection items = null;
                List<TreeViewItem> level = roots;
                TreeViewItem item = null;
                foreach (string segment in (page.Path ?? page.Name).Split('/'))
                {
                    item = level.FirstOrDefault(i => (string)i.Header == segment);
                    if (item == null)
                    {
                        item = new TreeViewItem { Header = segment };
                        if (items == null)
                            roots.Add(item);
                        else
                            items.Add(item);
                    }
                    items = item.Items;
                    level = item.Items.Cast<TreeViewItem>().ToList();
                }
                item.Tag = page;
            }
            return roots;
        }

        private void Show(PreferencePage page)
        {
            if (page == null)
                return;
            if (page.PreferencePageHost == null)
                page.PreferencePageHost = Activator.CreateInstance(page.PreferencePageHostType);
            m_page.Content = page.PreferencePageHost;
            ((IPreferencePageHost)page.PreferencePageHost).LoadValues(page);
        }

        private void PopOut()
        {
            var page = (m_tree.SelectedItem as TreeViewItem)?.Tag as PreferencePage;
            if (page?.PreferencePageHost == null)
                return;
            m_page.Content = null;
            new Window { Title = page.Name, Owner = this, Content = page.PreferencePageHost, Width = 900, Height = 700 }.Show();
            page.PreferencePageHost = null;
        }
    }

    /// <summary>
    /// A page found by its [PreferencePage] attribute, and its control once shown.
    /// </summary>
    public class PreferencePage : IPreferencePage
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public int TreeOrder { get; set; }
        public Type PreferencePageHostType { get; set; }
        public object PreferencePageHost { get; set; }
    }
}
