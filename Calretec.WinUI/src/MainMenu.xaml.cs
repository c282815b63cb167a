/*
 * Localizes the menu bar from an XML description and wires its leaf items to publish menu actions.
 * Translate loads the XML and keys each top-level MenuItem element by its Message attribute. It
 * then walks MainMenuBar recursively, matching each control's Tag against those keys to set its
 * caption from the Title attribute. Leaf flyout items also get a command that publishes their Tag,
 * and any leaf whose Tag is in the context-menu map is attached to that entry. Finally the static
 * TranslatedMenu lookup is rebuilt from appbar to Message.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic;
using Calretec.Models;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Windows.Foundation.Collections;

namespace Calretec.WinUI
{
    public sealed partial class MainMenu : UserControl
    {
        public SegoeFluentIcons Icons = new SegoeFluentIcons();
        public MainMenu()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Maps each item's appbar attribute to its Message; being static, it is shared by all
        /// MainMenu instances and replaced on each Translate call.
        /// </summary>
        public static Dictionary<string, string> TranslatedMenu = new Dictionary<string, string>();
        /// <summary>
        /// Runs when a leaf menu item is invoked: it takes the item's Tag and publishes it as a
        /// MenuExecuteAction.
        /// </summary>
        private void TranslateMessageCallback(object e)
        {
            var menu = e as string;
            Messages.Instance.Publish<MenuExecuteAction>(new MenuExecuteAction(menu));
        }

        public void Translate(string xml, Dictionary<string, ContextMenuDesc> map)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Only MenuItem elements directly under the xaml root are read; nested ones are
            // ignored.
            XmlNodeList nodeList = doc.SelectNodes("/xaml/MenuItem");
            List<XmlNode> list = new List<XmlNode>();
            foreach (XmlNode node in nodeList)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    list.Add(node);
                }
            }
            // Items without a Message are skipped. Two items with the same Message make
            // ToDictionary throw, before TranslatedMenu is touched.
            TranslateMessageCallback(list.Where(x => x.Attributes["Message"] != null).ToDictionary(x => x.Attributes["Message"].Value, x => x), MainMenuBar, map);
            TranslatedMenu = list.Where(x => x.Attributes["Message"] != null).ToDictionary(x => x.Attributes["appbar"].Value, x => x.Attributes["Message"].Value);
        }
        private void TranslateMessageCallback(Dictionary<string, XmlNode> map, Control control, Dictionary<string, ContextMenuDesc> contextMenuMap)
        {
            if (control is Microsoft.UI.Xaml.Controls.MenuBarItem mb)
            {
                XmlNode? item;

                map.TryGetValue(mb.Tag as string, out item);
                if (item != null)
                {
                    mb.Title = item.Attributes["Title"].Value;

                }
                foreach (var i in mb.Items)
                {
                    TranslateMessageCallback(map, i, contextMenuMap);
                }

            }
            else if (control is MenuFlyoutItem mfi)
            {
                XmlNode? item;

                map.TryGetValue(mfi.Tag as string, out item);
                if (item != null)
                {
                    mfi.Text = item.Attributes["Title"].Value;
                }
                // The command ignores its parameter, publishes the captured control's Tag, and can
                // always execute.
                mfi.Command = new RelayCommand<object>((x) => TranslateMessageCallback(control.Tag), (x) => { return true; });
            }
            else if (control is MenuFlyoutSubItem mfsi)
            {
                XmlNode? item;

                map.TryGetValue(mfsi.Tag as string, out item);
                if (item != null)
                {
                    mfsi.Text = item.Attributes["Title"].Value;

                }

                foreach (var i in mfsi.Items)
                {
                    TranslateMessageCallback(map, i, contextMenuMap);
                }
            }
            else if (control is Microsoft.UI.Xaml.Controls.MenuBar mbar)
            {
                foreach (var i in mbar.Items)
                {
                    TranslateMessageCallback(map, i, contextMenuMap);
                }

            }
            // This is checked after the type branches, so a leaf item is linked into its
            // context-menu entry only after its text and command are set.
            if (control is MenuFlyoutItem _mfi && contextMenuMap.ContainsKey(_mfi.Tag as string))
            {
                contextMenuMap[_mfi.Tag.ToString()].XamlMenuItem = control as MenuFlyoutItem;
            }

        }
    }
}
