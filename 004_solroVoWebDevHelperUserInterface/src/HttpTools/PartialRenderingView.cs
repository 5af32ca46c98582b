/*
 * Shows a partial-rendering response as a list of its parts over a text box. SetResponse clears
 * both, splits the text with ParseResponse and adds one row per part, keeping the
 * PartialRenderingItem in the row's Tag. Selecting a row shows that part's content below. When
 * parsing fails, the list stays empty and the text box shows the reason.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Shows a partial rendering (UpdatePanel delta) response split into its parts: a list of the
    /// parts' type, id and length, and the selected part's content below it.
    /// </summary>
    internal sealed class PartialRenderingView : UserControl
    {
        private SplitContainer _splitContainer;
        private ListView _itemsListView;
        private TextBox _contentTextBox;

        public PartialRenderingView()
        {
            _itemsListView = new ListView();
            _itemsListView.Dock = DockStyle.Fill;
            _itemsListView.FullRowSelect = true;
            _itemsListView.HideSelection = false;
            _itemsListView.MultiSelect = false;
            _itemsListView.View = View.Details;
            _itemsListView.Columns.Add("Type", 120);
            _itemsListView.Columns.Add("ID", 200);
            // Shows each part's content length in characters, right-aligned.
            _itemsListView.Columns.Add("Length", 70, HorizontalAlignment.Right);
            _itemsListView.SelectedIndexChanged += new EventHandler(OnItemsListViewSelectedIndexChanged);

            _contentTextBox = new TextBox();
            _contentTextBox.Dock = DockStyle.Fill;
            _contentTextBox.Multiline = true;
            _contentTextBox.ReadOnly = true;
            _contentTextBox.WordWrap = false;
            _contentTextBox.ScrollBars = ScrollBars.Both;
            _contentTextBox.Font = new Font("Lucida Console", 8.25f);

            _splitContainer = new SplitContainer();
            _splitContainer.Dock = DockStyle.Fill;
            _splitContainer.Orientation = Orientation.Horizontal;
            _splitContainer.Panel1.Controls.Add(_itemsListView);
            _splitContainer.Panel2.Controls.Add(_contentTextBox);
            Controls.Add(_splitContainer);
        }

        private void OnItemsListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection is cleared the text box keeps the last content.
            if (_itemsListView.SelectedItems.Count > 0)
            {
                _contentTextBox.Text = ((PartialRenderingItem)_itemsListView.SelectedItems[0].Tag).Content;
            }
        }

        /// <summary>
        /// Splits the response, "length|type|id|content|" repeated, where length is the number of
        /// characters of content. Text that does not follow the format throws a FormatException.
        /// </summary>
        internal static List<PartialRenderingItem> ParseResponse(string response)
        {
            List<PartialRenderingItem> items = new List<PartialRenderingItem>();

            int index = 0;
            // Consumes whole parts until the text ends; an empty response yields an empty list.
            while (index < response.Length)
            {
                string[] fields = new string[3];
                // Reads the three '|'-terminated fields before the content: length, type and id.
                for (int i = 0; i < 3; i++)
                {
                    int delimiterIndex = response.IndexOf('|', index);
                    if (delimiterIndex < 0)
                    {
                        throw new FormatException("Missing '|' after the text at character " + index + ".");
                    }
                    fields[i] = response.Substring(index, delimiterIndex - index);
                    index = delimiterIndex + 1;
                }

                int length;
                // Non-numeric and negative lengths are rejected.
                if (!int.TryParse(fields[0], out length) || length < 0)
                {
                    throw new FormatException("'" + fields[0] + "' is not a valid length.");
                }
                // Content is cut by its length, not at a '|', so it may contain '|'. For
                // "5|updatePanel|p1|ab|cd|", the content starts at 'a', the five characters are
                // "ab|cd", and the next character is '|'. The first test keeps the index inside
                // the string.
                if (index + length >= response.Length || response[index + length] != '|')
                {
                    throw new FormatException("The content of '" + fields[2] + "' is not " + length + " characters long followed by '|'.");
                }

                items.Add(new PartialRenderingItem(fields[1], fields[2], response.Substring(index, length)));
                // Skips the content and its closing '|', landing on the next part's length.
                index += length + 1;
            }

            return items;
        }

        public void SetResponse(string response)
        {
            _itemsListView.Items.Clear();
            _contentTextBox.Text = string.Empty;

            List<PartialRenderingItem> items;
            try
            {
                // Only FormatException is caught; it carries the reason shown to the user.
                items = ParseResponse(response);
            }
            catch (FormatException ex)
            {
                _contentTextBox.Text = "The response is not a partial rendering response." + Environment.NewLine + ex.Message;
                return;
            }

            foreach (PartialRenderingItem item in items)
            {
                ListViewItem listViewItem = new ListViewItem(new string[] { item.Type, item.ID, item.Content.Length.ToString() });
                listViewItem.Tag = item;
                _itemsListView.Items.Add(listViewItem);
            }
            if (_itemsListView.Items.Count > 0)
            {
                _itemsListView.Items[0].Selected = true;
                // The first part's content is also set directly, so it shows as soon as the list
                // is filled.
                _contentTextBox.Text = items[0].Content;
            }
        }
    }
}
