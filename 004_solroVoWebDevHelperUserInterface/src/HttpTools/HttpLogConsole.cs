/*
 * Shows completed HTTP log entries in a list view with URL, status, timestamp, size and timing
 * columns. Each activation rebuilds the columns and rows from HttpLog.Logs and subscribes to
 * HttpLog.LogComplete. That handler only queues the finished item under a lock, and a one-second
 * timer posts ProcessNewItems through Bar.BeginInvoke to drain the queue and append rows.
 * Deactivation unsubscribes both handlers and stops the timer, so the queue stops filling until
 * the next activation clears it. Selecting a row marks its log item visited and greys it, both
 * here and when rows are rebuilt.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Implements the HTTP log console.
    /// </summary>
    internal sealed class HttpLogConsole : BHOConsole
    {
        private ColumnHeader _urlColumn;
        private ColumnHeader _statusColumn;
        private ColumnHeader _timeStampColumn;
        private ColumnHeader _responseSizeColumn;
        private ColumnHeader _connectionTimeColumn;
        private ColumnHeader _responseTimeColumn;
        private Timer _timer;
        /// <summary>
        /// Completed log items waiting to be added to the list; written by OnHttpLogItemComplete
        /// and drained by ProcessNewItems, always under a lock on the list itself.
        /// </summary>
        private ArrayList _newItemsList;

        public HttpLogConsole() : 
            base("HTTP", "HTTP Logging", BHOResources.HttpLog, BHOConsoleMode.List, OptionsGroup.HttpTools)
        {
            _newItemsList = new ArrayList();
            _timer = new Timer();
            _timer.Interval = 1000;
            // The timer starts disabled and is only switched on in OnActivate.
            _timer.Tick += new EventHandler(OnTimerTick);
        }

        public override bool Enabled
        {
            get
            {
                int enabled;
                Site.GetHttpLogging(out enabled);
                // Any nonzero value from the site counts as enabled, not just Interop.TRUE.
                return enabled != Interop.FALSE;
            }
            set { Site.SetHttpLogging(value ? Interop.TRUE : Interop.FALSE); }
        }

        public override string EnabledText
        {
            get { return "Enable Logging"; }
        }

        public override bool SupportsDetails
        {
            get { return true; }
        }

        public override bool SupportsEnable
        {
            get { return true; }
        }

        public override void Clear()
        {
            HttpLog.Clear();
            ListView listView = (ListView)Console;
            listView.Items.Clear();
            lock(_newItemsList)
            {
                // Clearing the pending queue keeps the next timer tick from adding rows for
                // entries that were just removed from the log.
                _newItemsList.Clear();
            }
        }

        private ListViewItem CreateListViewItem(HttpLogItem logItem)
        {
            ListViewItem listViewItem = new ListViewItem(logItem.Url, 0); // 0 is Web icon
            listViewItem.Tag = logItem;

            String connectionTime = String.Empty;
            String responseTime = String.Empty;
            try
            {
                TimeSpan ts = logItem.ConnectionTime;
                // Only minutes, seconds and milliseconds are copied, so hours and days are
                // dropped; for example, 1.25 seconds prints as "00:01:2500". If a constructor
                // throws, as it does for negative components, the value not yet built stays empty.
                DateTime date = new DateTime(1, 1, 1, 1, ts.Minutes, ts.Seconds, ts.Milliseconds);
                connectionTime = date.ToString("mm:ss:ffff");

                ts = logItem.ResponseTime;
                date = new DateTime(1, 1, 1, 1, ts.Minutes, ts.Seconds, ts.Milliseconds);
                responseTime = date.ToString("mm:ss:ffff");
            }
            catch {}

            // An item with no response bytes shows a size of 0.
            int responseSize = logItem.ResponseBytes == null ? 0 : logItem.ResponseBytes.Length;
            // Subitems are added in the same order as the columns in OnActivate; changing one
            // order without the other puts values under the wrong headers.
            listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, logItem.StatusCode.ToString()));
            listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, logItem.StartTime.ToString("G")));
            listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, responseSize.ToString("N0")));
            listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, connectionTime));
            listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, responseTime));

            return listViewItem;
        }

        public override void Delete()
        {
            ListView listView = (ListView)Console;
            if (listView.SelectedItems.Count > 0)
            {
                // Only the first selected row is deleted, from both the log store and the list.
                ListViewItem listViewItem = listView.SelectedItems[0];
                int selectedIndex = listView.SelectedIndices[0];
                HttpLog.DeleteLog((HttpLogItem)listViewItem.Tag);
                listView.Items.Remove(listViewItem);
                // Keeps the selection at the same position, moving back one when the last row was
                // removed; with three rows, deleting index 2 leaves two rows and selects index 1.
                // Removing the only row gives -1 and selects nothing.
                if (selectedIndex == listView.Items.Count)
                {
                    selectedIndex--;
                }
                if (selectedIndex >= 0)
                {
                    listView.Items[selectedIndex].Selected = true;
                }
            }
        }

        public override void Initialize(BHOUserInterface bar)
        {
            base.Initialize(bar);

            // Columns are created once here and re-added to the list view on every activation; the
            // status column keeps the default width.
            _urlColumn                = new ColumnHeader();
            _statusColumn             = new ColumnHeader();
            _timeStampColumn          = new ColumnHeader();
            _responseSizeColumn       = new ColumnHeader();
            _connectionTimeColumn     = new ColumnHeader();
            _responseTimeColumn       = new ColumnHeader();

            _urlColumn.Text           = "URL";
            _urlColumn.Width          = 240;
            _statusColumn.Text        = "Status";
            _timeStampColumn.Text     = "Timestamp";
            _timeStampColumn.Width    = 130;
            _responseSizeColumn.Text  = "Response Size";
            _responseSizeColumn.Width = 90;
            _responseSizeColumn.TextAlign = HorizontalAlignment.Right;
            _connectionTimeColumn.Text = "Connection Time";
            _connectionTimeColumn.Width = 95;
            _responseTimeColumn.Text = "Response Time";
            _responseTimeColumn.Width = 95;
        }

        protected override void OnActivate()
        {
            ListView listView = (ListView)Console;
            // The list view is shared, so its columns and rows are replaced on each activation.
            listView.Columns.Clear();
            listView.Items.Clear();
            // Items queued before the last deactivation are in HttpLog.Logs too.
            lock(_newItemsList)
            {
                _newItemsList.Clear();
            }
            listView.Columns.AddRange(new ColumnHeader[] {
                                                             _urlColumn,
                                                             _statusColumn,
                                                             _timeStampColumn,
                                                             _responseSizeColumn,
                                                             _connectionTimeColumn,
                                                             _responseTimeColumn
                                                         });
            // This handler is attached before the first row is selected below, so that initial
            // selection marks the first item visited and greys it.
            listView.SelectedIndexChanged += new EventHandler(OnListViewSelectedIndexChanged);

            ICollection logs = HttpLog.Logs;
            // A null or empty log leaves the list empty and selects nothing.
            if (logs != null && logs.Count != 0)
            {
                foreach (HttpLogItem logItem in logs)
                {
                    // Only add those items that have been completed
                    if (logItem.StatusCode != 0)
                    {
                        ListViewItem listViewItem = CreateListViewItem(logItem);
                        if (logItem.Visited)
                        {
                            listViewItem.ForeColor = SystemColors.ControlDark;
                        }
                        listView.Items.Add(listViewItem);
                    }
                }
                if (listView.Items.Count > 0)
                {
                    listView.Items[0].Selected = true;
                }
            }
            HttpLog.LogComplete += new EventHandler(OnHttpLogItemComplete);
            _timer.Enabled = true;
        }

        protected override void OnDeactivate()
        {
            ListView listView = (ListView)Console;
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            listView.SelectedIndexChanged -= new EventHandler(OnListViewSelectedIndexChanged);
            HttpLog.LogComplete -= new EventHandler(OnHttpLogItemComplete);
            _timer.Enabled = false;
        }

        private void OnHttpLogItemComplete(object sender, EventArgs e)
        {
            lock(_newItemsList)
            {
                // The sender is taken to be the completed HttpLogItem; ProcessNewItems casts it
                // back.
                _newItemsList.Add(sender);
            }
        }

        private void OnListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            ListView listView = (ListView)Console;
            if (listView.SelectedItems.Count > 0)
            {
                ListViewItem listViewItem = listView.SelectedItems[0];
                HttpLogItem logItem = (HttpLogItem)listViewItem.Tag;
                if (!logItem.Visited)
                {
                    listViewItem.ForeColor = SystemColors.ControlDark;
                    logItem.Visited = true;
                }
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // ProcessNewItems runs through the thread that owns Bar, which is where the list view
            // may be changed.
            Bar.BeginInvoke(new MethodInvoker(ProcessNewItems));
        }

        private void ProcessNewItems()
        {
            object[] list = null;

            // The count is first checked without the lock as a quick test; the copy and clear
            // happen together under the lock so no item is lost or added twice.
            if (_newItemsList.Count > 0)
            {
                lock(_newItemsList)
                {
                    list = _newItemsList.ToArray();
                    _newItemsList.Clear();
                }
            }

            if (list != null)
            {
                ListView listView = (ListView)Console;
                try
                {
                    // BeginUpdate stops redrawing during the batch; the finally block ensures
                    // EndUpdate runs even if adding a row throws.
                    listView.BeginUpdate();

                    ListViewItem lastListViewItem = null;
                    foreach (HttpLogItem logItem in list)
                    {
                        // Only add those items that have been completed
                        if (logItem.StatusCode != 0)
                        {
                            ListViewItem listViewItem = CreateListViewItem(logItem);
                            listView.Items.Add(listViewItem);
                            lastListViewItem = listViewItem;
                        }
                    }
                    // Scrolls to the last row added in this batch, so the newest entry stays in
                    // view.
                    if (lastListViewItem != null)
                    {
                        lastListViewItem.EnsureVisible();
                    }
                }
                finally
                {
                    listView.EndUpdate();
                }

                // Runs whenever the queue held anything, even if every item was skipped for a zero
                // status.
                OnUpdated();
            }
        }

        public override void ShowDetails()
        {
            ListView listView = (ListView)Console;
            if (listView.SelectedItems.Count > 0)
            {
                // The dialog gets the whole list view rather than one item, is modal and owned by
                // Bar, and is disposed when it closes.
                using (HttpLogForm form = new HttpLogForm(listView))
                {
                    form.ShowDialog(Bar);
                }
            }
        }        
    }
}
