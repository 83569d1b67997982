/*
 * A Windows Forms dialog that shows the preference pages in a tree and the selected page's host
 * control in a panel. A page's node path is its TreePath split on backslashes, followed by its
 * Title split on slashes; shared prefixes merge into one node. Selecting a page calls its host's
 * LoadValues only the first time and records the page as opened. OK asks every opened page to
 * save, in the order they were opened, and closes with OK only when all of them save. Cancel
 * closes without saving.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The engine's preferences: the pages in a tree by their tree path and title; a page's values are loaded when
    /// it first opens, and every opened page saves its values on OK (a page that refuses stays open).
    /// </summary>
    public class PreferenceWindow : Form
    {
        /// <summary>
        /// HideSelection false keeps the selected page highlighted while focus is in the page
        /// panel.
        /// </summary>
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false };
        private readonly Panel m_page = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly List<PreferenceService.Page> m_opened = new List<PreferenceService.Page>();

        public PreferenceWindow(PreferenceService preferences)
        {
            Text = "Kiosk Engine Preferences";
            Size = new Size(960, 640);
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(m_page);
            Controls.Add(m_tree);
            // Controls added later are docked first, so the buttons take the bottom edge, the tree
            // takes the left of what remains, and the page panel fills the rest.
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // Sorting by path and then by title fixes the order in which sibling nodes are
            // created. For example, tree path "General\Network" with title "Proxy/Advanced" gives
            // General > Network > Proxy > Advanced, and the page is tagged on Advanced.
            foreach (PreferenceService.Page page in preferences.Pages.OrderBy(p => p.TreePath).ThenBy(p => p.Title))
                Node(page.TreePath.Split('\\').Concat(page.Title.Split('/'))).Tag = page;
            m_tree.AfterSelect += (o, e) => Open(e.Node.Tag as PreferenceService.Page);
            ok.Click += (o, e) => Save();
        }

        /// <summary>
        /// The pages belong to their extensions and outlive the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clearing the panel detaches the shown page control, so disposing the form leaves
            // that control undisposed.
            if (disposing)
                m_page.Controls.Clear();
            base.Dispose(disposing);
        }

        private TreeNode Node(IEnumerable<string> path)
        {
            TreeNodeCollection nodes = m_tree.Nodes;
            TreeNode node = null;
            foreach (string name in path)
            {
                // A child with the same text is reused, so pages under the same folder share its
                // node. When two pages have the same full path, the later page's Tag replaces the
                // earlier one.
                node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name) ?? nodes.Add(name);
                nodes = node.Nodes;
            }
            return node;
        }

        private void Open(PreferenceService.Page page)
        {
            if (page == null)
                return;
            // Values load only once per window, so switching back to a page keeps any edits not
            // yet saved.
            if (!m_opened.Contains(page))
            {
                page.Host.LoadValues(page);
                m_opened.Add(page);
            }
            m_page.Controls.Clear();
            var control = page.Host as Control;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                m_page.Controls.Add(control);
            }
        }

        private void Save()
        {
            foreach (PreferenceService.Page page in m_opened)
            {
                // The first page that refuses stops the save, and the pages before it have already
                // saved. Selecting the refusing page's node shows that page through AfterSelect.
                if (!page.Host.SaveValues(page))
                {
                    m_tree.SelectedNode = FindNode(m_tree.Nodes, page);
                    return;
                }
            }
            // Setting DialogResult ends a modal ShowDialog; Close also closes a window shown
            // modelessly.
            DialogResult = DialogResult.OK;
            Close();
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, PreferenceService.Page page)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = node.Tag == page ? node : FindNode(node.Nodes, page);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
